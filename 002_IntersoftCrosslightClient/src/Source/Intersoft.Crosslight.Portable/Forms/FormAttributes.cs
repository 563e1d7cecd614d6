/*
 * Declares an attribute that carries four settable strings: a title, a title key, and save and
 * cancel command strings.
 */
using System;
namespace Intersoft.Crosslight.Forms
{
	public class FormAttribute : Attribute
	{

		public string Title
		{
			get;
			set;
		}

		public string TitleKey
		{
			get;
			set;
		}

		public string SaveCommand
		{
			get;
			set;
		}

		public string CancelCommand
		{
			get;
			set;
		}
	}
}

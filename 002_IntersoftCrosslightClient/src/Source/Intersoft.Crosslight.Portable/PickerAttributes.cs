using System;
namespace Intersoft.Crosslight.Forms
{
	
	/// <summary>
	/// Represents a class for storing attribute rules for a single picker item's UI appearance.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class PickerAttribute : System.Attribute
	{
	
		/// <summary>
		/// Gets or sets the picker UI style.
		/// </summary>
		/// <value>The picker style.</value>
		public PickerStyle Style
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the caption (a static text).
		/// </summary>
		/// <value>The caption.</value>
		public string Caption
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the caption key used by localization.
		/// </summary>
		/// <value>The caption key.</value>
		public string CaptionKey
		{
			get;
			set;
		}
	}
}

using System;
using Intersoft.Crosslight.ViewModels;

namespace Intersoft.Crosslight
{
	
	/// <summary>
	/// Represents an attribute that is used to associate a screen view with its view model.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class ViewModelTypeAttribute : Attribute
	{
		Type viewModelType;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Intersoft.Crosslight.ViewModelTypeAttribute"/> class.
		/// </summary>
		/// <param name="viewModelType">The type of view model.</param>
		public ViewModelTypeAttribute(Type viewModelType)
		{
			
			this.viewModelType = viewModelType;
		}
		
		/// <summary>
		/// Gets the type of view model.
		/// </summary>
		/// <value>The type of the view model.</value>
		public Type ViewModelType
		{
			get
			{
				return viewModelType;
			}
		}
	}
}

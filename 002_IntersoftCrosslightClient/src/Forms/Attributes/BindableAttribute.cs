using System;
using Intersoft.Crosslight.UI;

namespace Intersoft.Crosslight.Forms
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class BindableAttribute : Attribute
	{
		bool _isBindable;
		BindingDirection _bindingDirection;

		/// <summary>
		/// Constructor.
		/// </summary>
		public BindableAttribute()
		{
			IsBindable = true;
			Direction = BindingDirection.TwoWay;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bindable">A boolean value indicating whether the member is bindable.</param>
		public BindableAttribute(bool bindable)
		{
			IsBindable = bindable;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="bindable">A boolean value indicating whether the member is bindable.</param>
		/// <param name="bindingDirection">Specifies the direction in which the member is bindable.</param>
		public BindableAttribute(bool bindable, BindingDirection bindingDirection) : this(bindable)
		{
			Direction = bindingDirection;
		}

		/// <summary>
		/// True if the member is bindable, false otherwise.
		/// </summary>
		public bool IsBindable
		{
			get { return _isBindable; }
			private set { _isBindable = value; }
		}

		/// <summary>
		/// Specifies the direction in which the member is bindable.
		/// </summary>
		public BindingDirection Direction
		{
			get { return _bindingDirection; }
			private set { _bindingDirection = value; }
		}
	}
}

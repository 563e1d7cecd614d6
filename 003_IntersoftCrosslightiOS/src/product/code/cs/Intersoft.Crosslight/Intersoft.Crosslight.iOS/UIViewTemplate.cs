using System;

using UIKit;

using Foundation;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Defines a template for instantiating and referencing a <see cref="UIView"/> through a type or a <see cref="UINib"/> object.
	/// </summary>
	public sealed class UIViewTemplate
	{
		private Type _type;
		private UINib _nib;

		/// <summary>
		/// Initializes a new instance of the <see cref="UIViewTemplate"/> class with the specified view type.
		/// </summary>
		/// <param name="type">The type of the view.</param>
		public UIViewTemplate(Type type)
		{
			Type = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UIViewTemplate"/> class with the specified view nib.
		/// </summary>
		/// <param name="nib">The nib that represents the view.</param>
		public UIViewTemplate(UINib nib)
		{
			Nib = nib;
		}

		/// <summary>
		/// Gets the type of the view.
		/// </summary>
		/// <value>The type of the view.</value>
		public Type Type
		{
			get { return _type; }
			private set { _type = value; }
		}

		/// <summary>
		/// Gets the nib that represents the view.
		/// </summary>
		/// <value>The nib that represents the view.</value>
		public UINib Nib
		{
			get { return _nib; }
			private set { _nib = value; }
		}

		/// <summary>
		/// Instantiates an object from the view type or <see cref="UINib"/> defintion.
		/// </summary>
		/// <returns>The view instance instantiated from the specified type or <see cref="UINib"/> definition.</returns>
		public T Instantiate<T>() where T : UIView
		{
			if (Type != null)
				return Activator.CreateInstance(Type) as T;
			else if (Nib != null)
				return Nib.Instantiate(null, null)[0] as T;

			return null;
		}
	}
}

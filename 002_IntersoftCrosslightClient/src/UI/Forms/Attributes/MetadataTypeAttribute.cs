using System;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// MetadataTypeAttribute class gets or sets the value that specifies the metadata type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public class FormMetadataTypeAttribute : Attribute
	{
		Type _type;

		/// <summary>
		/// Gets the type of the metadata type.
		/// </summary>
		/// <value>The type of the metadata type.</value>
		public Type MetadataType
		{
			get { return _type; }
			private set { _type = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Intersoft.Crosslight.Forms.FormMetadataTypeAttribute"/> class.
		/// </summary>
		/// <param name="type">The initial<see cref="System.Type"/> value.</param>
		public FormMetadataTypeAttribute(Type type)
		{
			MetadataType = type;
		}
	}
}

using System;
using System.Linq;

namespace Intersoft.Crosslight.Forms
{
	/// <summary>
	/// Represents the base class of any component definition like <see cref="Intersoft.Crosslight.Forms.FieldDefinition"/>.
	/// </summary>
	public abstract class ComponentDefinitionBase
	{
		/// <summary>
		/// Retrieves an attribute by its type.
		/// </summary>
		public T GetAttribute<T>() where T : Attribute
		{
			if (Attributes != null)
				return Attributes.FirstOrDefault<Attribute>(o => o.GetType() == typeof(T)) as T;

			return default(T);
		}

		/// <summary>
		/// Adds attributes to the field definition.
		/// </summary>
		/// <param name="attribute"></param>
		public void AddAttributes(params Attribute[] attribute)
		{
			Guard.NotNull(attribute, "attribute cannot be null");

			if (Attributes == null)
				Attributes = attribute;
			else
				Attributes = Attributes.Concat(attribute).ToArray();
		}

		Attribute[] _attributes;

		/// <summary>
		/// Returns the attributes for the field definition. <seealso cref="System.ComponentModel.DataAnnotations"/>
		/// </summary>
		public Attribute[] Attributes
		{
			get { return _attributes; }
			internal set { _attributes = value; }
		}

		Type _metadataType;

		/// <summary>
		/// Returns the type used to provide additional meta-data information.
		/// </summary>
		public Type MetadataType
		{
			get { return _metadataType; }
			internal set { _metadataType = value; }
		}
	}
}

using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Identifies a property that can be bound; instances are compared by reference.
    /// </summary>
    public class BindableProperty
    {
        private BindableProperty(string name, Type type)
        {
            this.Name = name;
            this.Type = type;

            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                this.DefaultValue = Activator.CreateInstance(type);
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the type of the property value.
        /// </summary>
        public Type Type { get; private set; }

        /// <summary>
        /// Gets the default value of the property type.
        /// </summary>
        public object DefaultValue { get; private set; }

        /// <summary>
        /// Creates a bindable property with the specified name and type.
        /// </summary>
        public static BindableProperty Register(string name, Type type)
        {
            return new BindableProperty(name, type);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

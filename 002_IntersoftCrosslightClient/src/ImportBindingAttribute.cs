using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Defines an attribute which specifies the binding type to
    /// be imported into a specific object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ImportBindingAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the ImportBindingAttribute class with specific binding type.
        /// </summary>
        public ImportBindingAttribute(Type type)
        {
            if (!typeof(IBindingProvider).IsAssignableFrom(type))
                throw new ArgumentException("The specified type must implement IBindingProvider interface", "type");

            this._bindingType = type;
        }

        /// <summary>
        /// Gets a Type value which presents the binding type being specified.
        /// </summary>
        public Type BindingType
        {
            get { return this._bindingType; }
        }

        private Type _bindingType;
    }
}

using System;
using System.Reflection;

namespace Intersoft.Crosslight
{
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// Gets the public instance property with the specified name, the most derived one first.
        /// </summary>
        public static PropertyInfo GetProperty(this object obj, string propertyName)
        {
            if (obj == null || string.IsNullOrEmpty(propertyName))
                return null;

            for (var type = obj.GetType(); type != null; type = type.BaseType)
            {
                var property = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);

                if (property != null)
                    return property;
            }

            return null;
        }

        /// <summary>
        /// Gets the binding context that binds the specified property of the object.
        /// </summary>
        public static BindingContext GetBindingContext(this object obj, BindableProperty property)
        {
            return BindingManager.GetBindingContext(obj, property);
        }

        /// <summary>
        /// Creates a binding context for the specified property of the object.
        /// </summary>
        public static BindingContext SetBinding(this object obj, BindableProperty property, BindingDescription binding)
        {
            return new BindingContext(obj, property, binding);
        }

        /// <summary>
        /// Gets the value of a bindable property through the binding adapter of the object's type.
        /// </summary>
        public static object GetPropertyValue(this object obj, BindableProperty property)
        {
            var adapter = GetAdapter(obj);

            return adapter != null ? adapter.GetValue(obj, property) : ManagedPropertyBag.GetValue(obj, property.Name);
        }

        public static T GetPropertyValue<T>(this object obj, BindableProperty property)
        {
            var value = GetPropertyValue(obj, property);

            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// Sets the value of a bindable property through the binding adapter of the object's type; a two-way
        /// binding of that property passes the value on to its source.
        /// </summary>
        public static void SetPropertyValue(this object obj, BindableProperty property, object value)
        {
            var adapter = GetAdapter(obj);

            if (adapter != null)
                adapter.SetValue(obj, property, value);
            else
                ManagedPropertyBag.SetValue(obj, property.Name, value);

            // A value the view sets on a two-way bound property goes back to the binding's source.
            var context = BindingManager.GetBindingContext(obj, property);

            if (context != null && context.Binding.Mode == BindingMode.TwoWay)
                context.UpdateSource(value);
        }

        /// <summary>
        /// Gets the value at the end of a dotted property path, or null when a step is null.
        /// </summary>
        public static object GetPropertyPathValue(this object obj, string path)
        {
            if (string.IsNullOrEmpty(path) || path == ".")
                return obj;

            foreach (var name in path.Split('.'))
            {
                if (obj == null)
                    return null;

                obj = BindingManager.GetValue(obj, name);
            }

            return obj;
        }

        public static T GetPropertyPathValue<T>(this object obj, string path)
        {
            var value = GetPropertyPathValue(obj, path);

            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// Sets the value at the end of a dotted property path; nothing is set when a step is null.
        /// </summary>
        public static void SetPropertyPathValue(this object obj, string path, object value)
        {
            var index = path.LastIndexOf('.');
            var owner = index < 0 ? obj : GetPropertyPathValue(obj, path.Substring(0, index));

            if (owner != null)
                BindingManager.SetValue(owner, path.Substring(index + 1), value);
        }

        /// <summary>
        /// Gets the value at the binding's path, converted and formatted by the binding for the specified type.
        /// </summary>
        public static object GetPropertyPathValue(this object obj, Type type, BindingDescription description)
        {
            return description.GetValue(GetPropertyPathValue(obj, description.Path), type);
        }

        public static T GetPropertyPathValue<T>(this object obj, BindingDescription description)
        {
            var value = GetPropertyPathValue(obj, typeof(T), description);

            return value is T ? (T)value : default(T);
        }

        /// <summary>
        /// Sets the value at the binding's path, converted back by the binding's converter.
        /// </summary>
        public static void SetPropertyPathValue(this object obj, BindingDescription description, object value)
        {
            var index = description.Path.LastIndexOf('.');
            var owner = index < 0 ? obj : GetPropertyPathValue(obj, description.Path.Substring(0, index));
            var property = owner == null ? null : owner.GetProperty(description.Path.Substring(index + 1));

            SetPropertyPathValue(obj, description.Path, property != null ? description.GetConvertedValue(value, property.PropertyType) : value);
        }

        public static void SetPropertyPathValue<T>(this object obj, BindingDescription description, T value)
        {
            SetPropertyPathValue(obj, description, (object)value);
        }

        /// <summary>
        /// Gets an attached value stored under the specified name.
        /// </summary>
        public static object GetPropertyValue(this object obj, string name)
        {
            return ManagedPropertyBag.GetValue(obj, name);
        }

        public static void SetPropertyValue(this object obj, string name, object value)
        {
            ManagedPropertyBag.SetValue(obj, name, value);
        }

        private static IBindingAdapter GetAdapter(object obj)
        {
            return BindingManager.GetBindingAdapter(obj.GetType()) ?? BindingManager.GetDefaultBindingAdapter();
        }
    }
}

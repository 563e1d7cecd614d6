using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Represents the base class for any specialized binding adapter implementation.
    /// </summary>
    public abstract class BindingAdapterBase<T> : IBindingAdapter<T> where T : class
    {
        /// <summary>
        /// Registers a supported BindableProperty.
        /// </summary>
        protected void AddSupportedProperty(BindableProperty property, bool isNative = false, bool supportTwoWayBinding = false,
            UpdateSourceTrigger defaultUpdateSourceTrigger = UpdateSourceTrigger.Default, object defaultValue = null)
        {
            if (defaultValue == null)
                defaultValue = property.DefaultValue;

            _supportedProperties.Add(
                new BindablePropertyMetadata()
                {
                    Property = property,
                    IsNativeProperty = isNative,
                    SupportTwoWayBinding = supportTwoWayBinding,
                    DefaultUpdateSourceTrigger = defaultUpdateSourceTrigger,
                    DefaultValue = defaultValue
                }
            );
        }

        /// <summary>
        /// Gets a value indicating whether the specified BindableProperty is supported.
        /// </summary>
        public bool IsPropertySupported(BindableProperty property, bool checkTwoWayBindingSupport = false)
        {
            return _supportedProperties.FirstOrDefault(
                (o) =>
                {
                    if (o.Property == property)
                    {
                        if (checkTwoWayBindingSupport)
                            return o.SupportTwoWayBinding;
                        else
                            return true;
                    }

                    return false;
                }
            ) != null;
        }

        /// <summary>
        /// Sets the value of the specified BindableProperty. 
        /// </summary>
        /// <param name="obj">The object being configured.</param>
        /// <param name="property">The BindableProperty being set.</param>
        /// <param name="value">The value of the BindableProperty being set.</param>
        /// <remarks>This method should only be called by the binding framework. Use the 
        /// <paramref name="SetValue(BindableProperty, object, bool, bool)"/> extention method if
        /// you wants to set the value of a dependency property on DependencyObject.</remarks>
        public virtual void SetValue(T obj, BindableProperty property, object value)
        {
            this.SetValueCore(obj, property, value);
        }

        /// <summary>
        /// Gets the value held by the specified BindableProperty in the specified object.
        /// </summary>
        /// <param name="obj">The target object from which to retrieve the property value.</param>
        /// <param name="property">The BindableProperty for which to retrieve the value.</param>
        /// <returns>The value held by the bindable property for the specified object.</returns>
        public virtual object GetValue(T obj, BindableProperty property)
        {
            BindablePropertyMetadata meta = this.GetSupportedProperty(property);
            if (meta != null)
            {
                if (meta.IsNativeProperty)
                {
                    return BindingManager.GetValue(obj, property.Name);
                }
                else
                {
                    return ManagedPropertyBag.GetValue(obj, property.Name);
                }
            }
            else if (obj != null)
            {
                return ManagedPropertyBag.GetValue(obj, property.Name);
            }

            return null;
        }

        /// <summary>
        /// Gets the default value of the specified BindableProperty.
        /// </summary>
        /// <param name="obj">The target object from which to retrieve the property default value.</param>
        /// <param name="property">The BindableProperty for which to retrieve the default value.</param>
        /// <returns>The default value held in the specified BindableProperty.</returns>
        public virtual object GetDefaultValue(T obj, BindableProperty property)
        {
            if (this.IsPropertySupported(property))
            {
                BindablePropertyMetadata meta = this.GetSupportedProperty(property);
                return meta.DefaultValue;
            }

            return null;
        }

        /// <summary>
        /// Attachs the bindings to the specified element.
        /// </summary>
        /// <param name="obj">The target object to which the binding providers need to attach.</param>
        public virtual void Attach(T obj, BindingContext context)
        {}

        /// <summary>
        /// Detachs the bindings from the specified elemnt. This method should clean up the memory.
        /// </summary>
        /// <param name="obj">The target object from which the binding providers need to detach.</param>
        public virtual void Detach(T obj, BindingContext context)
        {
            if (obj != null)
            {
                if (!context.Property.Type.IsValueType)
                    this.SetValue(obj, context.Property, null);
            }
        }

        /// <summary>
        /// Gets a BindablePropertyMetadata value which specifies the supported meta-data.
        /// </summary>
        /// <param name="property">The BindableProperty for which to check.</param>
        protected BindablePropertyMetadata GetSupportedProperty(BindableProperty property)
        {
            return _supportedProperties.FirstOrDefault((o) => o.Property == property);
        }

        /// <summary>
        /// Updates the binding source immediately from the the attached sender property.
        /// </summary>
        protected static void UpdateSource(object sender, BindableProperty property)
        {
            BindingContext context = sender.GetBindingContext(property);
            if (context != null)
            {
                if (context.Binding.Mode == BindingMode.TwoWay)
                {
                    context.UpdateSourceFromTarget();
                    return;
                }

                context.Dispose();
            }
        }

        /// <summary>
        /// Updates the binding source immediately from the the attached sender property.
        /// </summary>
        protected static void UpdateSource(object sender, BindableProperty property, object value)
        {
            BindingContext context = sender.GetBindingContext(property);
            if (context != null)
            {
                if (context.Binding.Mode == BindingMode.TwoWay)
                {
                    context.UpdateSource(value);
                    return;
                }

                context.Dispose();
            }
        }

        /// <summary>
        /// Clears the managed value of the specified BindableProperty.
        /// </summary>
        protected void ClearValue(object obj, BindableProperty property)
        {
            BindablePropertyMetadata meta = this.GetSupportedProperty(property);
            if (meta != null)
            {
                if (!meta.IsNativeProperty)
                {
                    ManagedPropertyBag.SetValue(obj, property.Name, null);
                }
            }
            else
            {
                ManagedPropertyBag.SetValue(obj, property.Name, null);
            }
        }

        private void SetValueCore(object obj, BindableProperty property, object value)
        {
            BindablePropertyMetadata meta = this.GetSupportedProperty(property);
            if (meta != null)
            {
                if (meta.IsNativeProperty)
                {
                    PropertyInfo pi = obj.GetProperty(property.Name);

                    if (pi != null && value != null)
                    {
                        if (pi.PropertyType.IsAssignableFrom(value.GetType()))
                        {
                            pi.SetValue(obj, value, null);
                        }
                        else
                        {
                            object converted = Convert.ChangeType(value, pi.PropertyType, CultureInfo.InvariantCulture); 
                            pi.SetValue(obj, converted, null);
                        }
                    }
                    else if (pi != null && !pi.PropertyType.IsValueType)
                    {
                        pi.SetValue(obj, value, null);
                    }

                    return;
                }
            }

            ManagedPropertyBag.SetValue(obj, property.Name, value);
        }

        void IBindingAdapter.SetValue(object obj, BindableProperty property, object value)
        {
            if (obj is T)
                this.SetValue((T)obj, property, value);
            else
                this.SetValueCore(obj, property, value);
        }

        object IBindingAdapter.GetValue(object obj, BindableProperty property)
        {
            return this.GetValue((T)obj, property);
        }

        object IBindingAdapter.GetDefaultValue(object obj, BindableProperty property)
        {
            return this.GetDefaultValue((T)obj, property);
        }

        void IBindingAdapter.Attach(object obj, BindingContext property)
        {
            this.Attach((T)obj, property);
        }

        void IBindingAdapter.Detach(object obj, BindingContext property)
        {
            this.Detach((T)obj, property);
        }

        private List<BindablePropertyMetadata> _supportedProperties = new List<BindablePropertyMetadata>();
    }
}

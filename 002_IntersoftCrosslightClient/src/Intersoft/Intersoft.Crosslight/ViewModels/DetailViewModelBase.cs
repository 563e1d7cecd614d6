using System;
using System.Windows;
using Intersoft.Crosslight.Input;

namespace Intersoft.Crosslight.ViewModels
{
    /// <summary>
    /// Provides a base viewmodel for all detail viewmodels.
    /// </summary>
    /// <typeparam name="T">The type of the viewmodel item.</typeparam>
    public class DetailViewModelBase<T> : ViewModelBase<T>, IDetailViewModel<T>
        where T : class
    {
        private T item = default(T);

        /// <summary>
        /// Gets or sets the current viewmodel item.
        /// </summary>
        public virtual T Item
        {
            get { return item; }
            set
            {
                if (item != value)
                {
                    OnItemChanging(item, value);
                    item = value;
                    OnPropertyChanged("Item");
                    OnItemChanged(value);
                }
            }
        }
        /// <summary>
        /// Occurs when a new item is assigned to the viewmodel.
        /// </summary>
        /// <param name="newItem">The new value.</param>
        protected virtual void OnItemChanged(T newItem)
        {
        }
        /// <summary>
        /// Occurs when <see cref="Item"/> is removed.
        /// </summary>
        /// <param name="oldItem">The current value.</param>
        /// <param name="newItem">The new value.</param>
        protected virtual void OnItemChanging(T oldItem, T newItem)
        {
        }

        /// <summary>
        /// Returns the value of a property as a generic object, or an invalid value.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        protected override object GetValue(string propertyName)
        {
            switch (propertyName)
            {
                case "Item":
                    return Item;
                default:
                    return base.GetValue(propertyName);
            }
        }
        /// <summary>
        /// Gets the type of a viewmodel's bindable member.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected override Type GetType(string propertyName)
        {
            switch (propertyName)
            {
                case "Item":
                    return typeof(T);
                default:
                    return base.GetType(propertyName);
            }
        }
        /// <summary>
        /// Verifies whether a viewmodel has an accessor(getter or setter) for the specified property.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        protected override bool HasPropertyAccessor(string propertyName)
        {
            switch (propertyName)
            {
                case "Item":
                    return true;
                default:
                    return base.HasPropertyAccessor(propertyName);
            }
        }
        /// <summary>
        /// Sets the value of a property to a generic object, or an invalid value.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value to set.</param>
        protected override void SetValue(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "Item":
                    Item = (T)value;
                    break;
            }

            base.SetValue(propertyName, value);
        }

        object IDetailViewModel.Item
        {
            get
            {
                return Item;
            }
            set
            {
                Item = value as T;
            }
        }
    }
}

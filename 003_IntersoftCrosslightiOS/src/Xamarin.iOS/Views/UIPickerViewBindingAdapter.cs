/*
 * Selects rows of a UIPickerView when its bound SelectedValue or SelectedItem changes. The
 * picker's Model must be a UIPickerViewSource. For each non-null value it walks the source's items
 * in enumeration order, compares each one through the value member path, and animates the picker
 * to the first matching row in component 0. It then passes the value on to the base adapter.
 * UpdateSelectedValueSource lets callers ask the base class to update the binding source of
 * SelectedValue.
 */
using System;
using System.Linq;
using UIKit;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
    public class UIPickerViewBindingAdapter : ControlBindingAdapterBase<UIPickerView>
    {
        public UIPickerViewBindingAdapter()
        {
            base.AddSupportedProperty(BindableProperties.SelectedValueProperty, false, true);
            base.AddSupportedProperty(BindableProperties.SelectedItemProperty, false, true);
        }

        public override void SetValue(UIPickerView obj, BindableProperty property, object value)
        {
            // A null value skips row matching and goes straight to base.SetValue.
            if (property == BindableProperties.SelectedValueProperty && value != null)
            {
                UIPickerViewSource pickerSource = obj.Model as UIPickerViewSource;

                if (pickerSource != null)
                {
                    var items = pickerSource.Items;
                    var valuePath = GetValueMemberPath(obj);

                    // Without a value path no item can be compared, so the method returns here,
                    // before base.SetValue runs.
                    if (string.IsNullOrEmpty(valuePath))
                        return;

                    int index = 0;

                    foreach (var item in items)
                    {
                        var itemValue = item.GetPropertyPathValue<object>(valuePath);

                        // Reference equality is checked first; value.Equals then lets boxed values
                        // match, for example an int 5 against an item's boxed 5. If no item
                        // matches, the current selection stays as it is.
                        if (itemValue == value || value.Equals(itemValue))
                        {
                            obj.Select(index, 0, true);
                            break;
                        }

                        ++index;
                    }
                }
            }
            else if (property == BindableProperties.SelectedItemProperty && value != null)
            {
                UIPickerViewSource pickerSource = obj.Model as UIPickerViewSource;
                String valuePath = GetValueMemberPath(obj);

                if (pickerSource == null)
                    return;

                var items = pickerSource.Items;
                int index = 0;

                foreach (var item in items)
                {
                    // An item matches if it is the same instance, or if both objects give equal
                    // values at the value path.
                    if (IsItemEqual(item, value, valuePath))
                    {
                        obj.Select(index, 0, true);
                        break;
                    }

                    ++index;
                }
            }

            base.SetValue(obj, property, value);
        }

        /// <summary>
        /// Either argument may be null. Two different objects whose "Id" path values are both 3
        /// count as equal, but only when a value path is known.
        /// </summary>
        bool IsItemEqual(object item1, object item2, string valuePath)
        {
            if (item1 == item2)
                return true;

            if (item1 != null && item2 != null && !string.IsNullOrEmpty(valuePath))
            {
                return object.Equals(item1.GetPropertyPathValue(valuePath), item2.GetPropertyPathValue(valuePath));
            }

            return false;
        }


        public void UpdateSelectedValueSource(UIPickerView obj)
        {
            BindingAdapterBase<UIPickerView>.UpdateSource(obj, BindableProperties.SelectedValueProperty);
        }

        /// <summary>
        /// Returns null for a null picker. ValueMemberPath takes precedence; otherwise it falls
        /// back to the ValueMemberPath of the item template binding description, and it may still
        /// be null or empty.
        /// </summary>
        string GetValueMemberPath(UIPickerView obj)
        {
            if (obj == null)
                return null;

            string valuePath = obj.GetPropertyValue<string>(BindableProperties.ValueMemberPathProperty);

            if (string.IsNullOrEmpty(valuePath))
            {
                var bindingDescription = obj.GetPropertyValue<ItemBindingDescription>(BindableProperties.ItemTemplateBindingProperty);

                if (bindingDescription != null)
                    valuePath = bindingDescription.ValueMemberPath;
            }

            return valuePath;
        }
    }
}

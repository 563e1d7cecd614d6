/*
 * Binds a UISwitch's on/off state two-way, on top of the shared control properties. Setting Value
 * writes On. Attach hooks ValueChanged for the Value binding, so user toggles are pushed back to
 * the source, and Detach unhooks it.
 */
using System;

using Intersoft.Crosslight.Drawing;

using UIKit;
using Foundation;


namespace Intersoft.Crosslight.iOS
{
    public class UISwitchBindingAdapter : ControlBindingAdapterBase<UISwitch>
    {
        public UISwitchBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.ValueProperty, supportTwoWayBinding: true);
        }

        public override void Attach(UISwitch obj, BindingContext context)
        {
            if (context.Property == BindableProperties.ValueProperty)
            {
                obj.ValueChanged += OnValueChanged;
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            // No value is passed here. GetValue below supplies On for ValueProperty.
            BindingAdapterBase<UISwitch>.UpdateSource(sender, BindableProperties.ValueProperty);
        }

        public override object GetValue(UISwitch obj, BindableProperty property)
        {
            if (property == BindableProperties.ValueProperty)
                return obj.On;

            return base.GetValue(obj, property);
        }

        public override void SetValue(UISwitch obj, BindableProperty property, object value)
        {
            // Null and non-boolean values leave the switch unchanged, but the call still reaches
            // base.SetValue.
            if (property == BindableProperties.ValueProperty && value != null)
            {
                if (value is bool)
                    obj.On = (bool)value;
            }

            base.SetValue(obj, property, value);
        }

        public override void Detach(UISwitch obj, BindingContext context)
        {
            if (context.Property == BindableProperties.ValueProperty)
            {
                obj.ValueChanged -= OnValueChanged;
            }
        }
    }
}

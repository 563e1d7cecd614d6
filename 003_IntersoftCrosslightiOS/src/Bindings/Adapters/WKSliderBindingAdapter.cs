/*
 * Pushes bound Value and IsEnabled onto a WatchKit slider, converting Value to float and IsEnabled
 * to bool, then hands every property to base.SetValue.
 */
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKSliderBindingAdapter : WKControlBindingAdapterBase<WKInterfaceSlider>
    {
        public WKSliderBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.ValueProperty);
            AddSupportedProperty(BindableProperties.IsEnabledProperty);
        }

        public override void SetValue(WKInterfaceSlider obj, BindableProperty property, object value)
        {
            // Convert.ToSingle maps null to 0, and a non-numeric string throws FormatException.
            if (property == BindableProperties.ValueProperty)
                obj.SetValue(System.Convert.ToSingle(value));
            else if (property == BindableProperties.IsEnabledProperty)
                obj.SetEnabled(System.Convert.ToBoolean(value));

            base.SetValue(obj, property, value);
        }
    }
}

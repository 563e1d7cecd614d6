/*
 * Pushes bound Value and IsEnabled onto a WatchKit switch as booleans, then hands every property
 * to base.SetValue.
 */
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKSwitchBindingAdapter : WKControlBindingAdapterBase<WKInterfaceSwitch>
    {
        public WKSwitchBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.ValueProperty);
            AddSupportedProperty(BindableProperties.IsEnabledProperty);
        }

        public override void SetValue(WKInterfaceSwitch obj, BindableProperty property, object value)
        {
            // Convert.ToBoolean maps null to false and accepts the strings "True" or "False";
            // other text such as "yes" throws FormatException.
            if (property == BindableProperties.ValueProperty)
                obj.SetOn(System.Convert.ToBoolean(value));
            else if (property == BindableProperties.IsEnabledProperty)
                obj.SetEnabled(System.Convert.ToBoolean(value));

            base.SetValue(obj, property, value);
        }
    }
}

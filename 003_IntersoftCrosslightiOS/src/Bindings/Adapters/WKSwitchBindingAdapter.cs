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
    }
}

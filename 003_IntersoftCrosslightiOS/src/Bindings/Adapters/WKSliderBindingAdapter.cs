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
    }
}

/*
 * Exposes a web view's current address as its Value. Reading returns the URL string of the loaded
 * request, and writing a non-null value loads that address as a new request. Both methods pass
 * through to the base adapter for any property.
 */
namespace Intersoft.Crosslight.iOS
{
    using Foundation;
    using UIKit;

    /// <summary>
    /// Implements a binding adapter for <see cref="UIWebView"/> instances.
    /// </summary>
    public class UIWebViewBindingAdapter : ControlBindingAdapterBase<UIWebView>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UIWebViewBindingAdapter"/> class.
        /// </summary>
        public UIWebViewBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.ValueProperty);
        }

        /// <inheritdoc />
        public override object GetValue(UIWebView obj, BindableProperty property)
        {
            if (property == BindableProperties.ValueProperty)
            {
                // Yields null before any request has been loaded.
                return obj.Request?.Url?.ToString();
            }

            return base.GetValue(obj, property);
        }

        /// <inheritdoc />
        public override void SetValue(UIWebView obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.ValueProperty)
            {
                if (value != null)
                {
                    // The value is turned into a URL through ToString, and a null value loads
                    // nothing.
                    obj.LoadRequest(new NSUrlRequest(NSUrl.FromString(value.ToString())));
                }
            }

            // This base call also runs for the Value property, after the load is started.
            base.SetValue(obj, property, value);
        }
    }
}

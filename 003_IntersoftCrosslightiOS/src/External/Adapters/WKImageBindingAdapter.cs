/*
 * Binds a WatchKit image element to image properties. Image and ImageSource values are forwarded
 * to a WKImageAdapter that is created on first use and reused. The placeholder and loader
 * properties are declared supported, but in this code they only reach base.SetValue.
 */
using System.Runtime.CompilerServices;
using CoreGraphics;
using Foundation;
using UIKit;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKImageBindingAdapter : WKControlBindingAdapterBase<WKInterfaceImage>
    {
        /// <summary>
        /// Held per binding adapter instance, so every image bound through this adapter uses the
        /// same WKImageAdapter.
        /// </summary>
        private WKImageAdapter imageAdapter;

        public WKImageBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.ImageProperty);
            AddSupportedProperty(BindableProperties.ImageSourceProperty);
            AddSupportedProperty(BindableProperties.ImagePlaceholderProperty);
            AddSupportedProperty(BindableProperties.ImageLoaderContextProperty);
            AddSupportedProperty(BindableProperties.ImageLoaderSettingsProperty);
        }

        public override void SetValue(WKInterfaceImage obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.ImageProperty || property == BindableProperties.ImageSourceProperty)
            {
                if (imageAdapter == null)
                    imageAdapter = new WKImageAdapter();

                imageAdapter.SetValue(obj, property, value);
            }

            // Image properties are passed to the base adapter too, after the image adapter has
            // handled them.
            base.SetValue(obj, property, value);
        }
    }
}

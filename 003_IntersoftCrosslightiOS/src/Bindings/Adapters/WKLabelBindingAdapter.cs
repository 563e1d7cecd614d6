/*
 * Maps bound Text and StyleAttributes onto a WatchKit label. Text sets a plain string. A style
 * with Strikethrough rebuilds the label from the stored Text as an attributed string, and a
 * non-empty ForegroundColor sets the text color. Every property is then passed to base.SetValue.
 */
using Foundation;
using UIKit;
using WatchKit;

namespace Intersoft.Crosslight.iOS.Watch
{
    public class WKLabelBindingAdapter : WKControlBindingAdapterBase<WKInterfaceLabel>
    {
        public WKLabelBindingAdapter()
        {
            AddSupportedProperty(BindableProperties.TextProperty);
            AddSupportedProperty(BindableProperties.StyleAttributesProperty);
        }

        public override void SetValue(WKInterfaceLabel obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.StyleAttributesProperty)
            {
                StyleAttributes attributes = value as StyleAttributes;

                if (attributes != null)
                {
                    // iOS does not support strike-through operation on WKInterfaceLabel directly.
                    // So create an attributed string to set the text.
                    if (attributes.Strikethrough == true)
                    {
                        // The text comes from the label's stored Text property, not the style
                        // value; Convert.ToString turns a null text into an empty string.
                        NSMutableAttributedString aString = new NSMutableAttributedString(System.Convert.ToString(obj.GetPropertyValue(BindableProperties.TextProperty)));
                        // The range spans the whole string, for example "Done" gives NSRange(0,
                        // 4).
                        aString.AddAttribute(UIStringAttributeKey.StrikethroughStyle, NSObject.FromObject(NSUnderlineStyle.Single), new NSRange(0, aString.Length));

                        obj.SetText(aString);
                    }

                    if (!attributes.ForegroundColor.IsEmpty)
                    {
                        obj.SetTextColor(attributes.ForegroundColor.ToUIColor());
                    }
                }
            }
            else if (property == BindableProperties.TextProperty)
            {
                // A null Text leaves the label's current text unchanged.
                if (value != null)
                    obj.SetText(value.ToString());
            }

            base.SetValue(obj, property, value);
        }
    }
}

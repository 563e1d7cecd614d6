/*
 * Maps bindable property values onto a UILabel. The constructor registers Text as a supported
 * native property. SetValue handles StyleAttributes itself by layering strikethrough and
 * foreground color onto the label's attributed text and setting its background color. It passes
 * every other property to the base adapter.
 */
using System;

using Intersoft.Crosslight.Drawing;

using UIKit;
using Foundation;

using System.Linq;

namespace Intersoft.Crosslight.iOS
{
    public class UILabelBindingAdapter : ControlBindingAdapterBase<UILabel>
    {
        public UILabelBindingAdapter()
        {
            this.AddSupportedProperty(BindableProperties.TextProperty, isNative: true);
        }

        public override void SetValue(UILabel obj, BindableProperty property, object value)
        {
            if (property == BindableProperties.StyleAttributesProperty)
            {
                var attributes = value as StyleAttributes;

                if (attributes != null)
                {
                    // Copies the existing attributed text, or the plain text (empty when null), so
                    // earlier styling is kept. The strikethrough then spans the whole string, from
                    // 0 to its length.
                    if (attributes.Strikethrough == true)
                    {
                        var text = obj.AttributedText != null ? new NSMutableAttributedString(obj.AttributedText) : new NSMutableAttributedString(obj.Text ?? string.Empty);
                        text.AddAttribute(UIStringAttributeKey.StrikethroughStyle, NSObject.FromObject(NSUnderlineStyle.Single), new NSRange(0, text.Length));
                        obj.AttributedText = text;
                    }

                    if (!attributes.ForegroundColor.IsEmpty)
                    {
                        // This re-reads AttributedText that was just set above, so strikethrough
                        // and color add up on one string.
                        var text = obj.AttributedText != null ? new NSMutableAttributedString(obj.AttributedText) : new NSMutableAttributedString(obj.Text ?? string.Empty);
                        text.AddAttribute(UIStringAttributeKey.ForegroundColor, UIColor.FromRGBA(attributes.ForegroundColor.R, attributes.ForegroundColor.G, attributes.ForegroundColor.B, attributes.ForegroundColor.A), new NSRange(0, text.Length));
                        obj.AttributedText = text;
                    }

                    // The background is always assigned. An empty color clears any earlier one
                    // instead of leaving it.
                    if (!attributes.BackgroundColor.IsEmpty)
                        obj.BackgroundColor = UIColor.FromRGBA(attributes.BackgroundColor.R, attributes.BackgroundColor.G, attributes.BackgroundColor.B, attributes.BackgroundColor.A);
                    else
                        obj.BackgroundColor = UIColor.Clear;
                }
                // Returning here stops the base adapter from also handling StyleAttributes. A
                // value that is not StyleAttributes, such as null, leaves the label unchanged.
                return;
            }

            base.SetValue(obj, property, value);
        }
    }
}

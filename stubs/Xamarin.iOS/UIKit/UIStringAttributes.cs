// Stand-in for Apple's UIKit text attributes and string measuring (UITextAttributes, UIStringAttributes,
// UIStringAttributeKey, UIOffset, NSString drawing extensions); sizes come from the label's measuring rule.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public struct UIOffset
    {
        public nfloat Horizontal, Vertical;

        public UIOffset(nfloat horizontal, nfloat vertical) { Horizontal = horizontal; Vertical = vertical; }
    }

    public class UITextAttributes
    {
        public UIFont Font { get; set; }
        public UIColor TextColor { get; set; }
        public UIColor TextShadowColor { get; set; }
        public UIOffset TextShadowOffset { get; set; }
    }

    public static class UIStringAttributeKey
    {
        public static readonly NSString Font = new NSString("NSFont");
        public static readonly NSString ForegroundColor = new NSString("NSColor");
        public static readonly NSString BackgroundColor = new NSString("NSBackgroundColor");
        public static readonly NSString StrikethroughStyle = new NSString("NSStrikethrough");
        public static readonly NSString Shadow = new NSString("NSShadow");
    }

    public class UIStringAttributes
    {
        public UIFont Font { get; set; }
        public UIColor ForegroundColor { get; set; }
        public UIColor BackgroundColor { get; set; }
        public NSShadow Shadow { get; set; }
    }

    public static class UIStringDrawing
    {
        public static CGSize GetSizeUsingAttributes(this NSString str, UIStringAttributes attributes) { return TextSize.Measure(str, attributes != null ? attributes.Font : null, nfloat.MaxValue); }

        /// <summary>
        /// Options and context are ignored; UIKit measures a single line unless the options include
        /// UsesLineFragmentOrigin.
        /// </summary>
        public static CGRect GetBoundingRect(this NSString str, CGSize size, NSStringDrawingOptions options, UIStringAttributes attributes, NSStringDrawingContext context)
        {
            var measured = TextSize.Measure(str, attributes != null ? attributes.Font : null, size.Width);
            return new CGRect(0, 0, measured.Width, (nfloat)Math.Min((double)measured.Height, (double)size.Height));
        }
    }

    public class NSStringDrawingContext : NSObject
    {
    }
}

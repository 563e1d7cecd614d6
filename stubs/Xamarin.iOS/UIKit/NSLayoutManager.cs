// Stand-in for Apple's UIKit text layout (NSTextContainer, NSLayoutManager) of a text view: the used area is the
// text view's text measured at the container's width.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("NSTextContainer")]
    public class NSTextContainer : NSObject
    {
        internal NSTextContainer(UITextView textView) { TextView = textView; LayoutManager = new NSLayoutManager(); }

        public UITextView TextView { get; private set; }
        public NSLayoutManager LayoutManager { get; private set; }
        public nfloat LineFragmentPadding { get; set; } = 5;
        public CGSize Size { get { return new CGSize(TextView.Frame.Width - TextView.TextContainerInset.Left - TextView.TextContainerInset.Right, nfloat.MaxValue); } }
    }

    [Register("NSLayoutManager")]
    public class NSLayoutManager : NSObject
    {
        public CGRect GetUsedRectForTextContainer(NSTextContainer container)
        {
            var text = container.TextView.Text;
            var size = TextSize.Measure(string.IsNullOrEmpty(text) ? " " : text, container.TextView.Font, container.Size.Width - 2 * container.LineFragmentPadding);
            return new CGRect(container.LineFragmentPadding, 0, size.Width, size.Height);
        }
    }
}

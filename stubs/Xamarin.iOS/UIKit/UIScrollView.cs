// Stand-in for Apple's UIKit scroll view (UIScrollView, UIScrollViewDelegate): it keeps its content size and
// offset, and tells its delegate and Scrolled handlers when the offset changes.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIScrollView")]
    public class UIScrollView : UIView
    {
        private CGPoint contentOffset;

        public UIScrollView() { }
        public UIScrollView(CGRect frame) : base(frame) { }
        public UIScrollView(NSObjectFlag t) : base(t) { }
        public UIScrollView(IntPtr handle) : base(handle) { }
        public UIScrollView(NSCoder coder) : base(coder) { }

        public virtual UIScrollViewDelegate Delegate { get; set; }
        public virtual CGSize ContentSize { get; set; }
        public virtual UIEdgeInsets ContentInset { get; set; }
        public virtual UIEdgeInsets ScrollIndicatorInsets { get; set; }
        public virtual bool ScrollEnabled { get; set; } = true;
        public virtual bool PagingEnabled { get; set; }
        public virtual bool ShowsVerticalScrollIndicator { get; set; } = true;
        public virtual bool ShowsHorizontalScrollIndicator { get; set; } = true;
        public virtual bool ScrollsToTop { get; set; } = true;
        public virtual UIScrollViewKeyboardDismissMode KeyboardDismissMode { get; set; }

        public virtual CGPoint ContentOffset
        {
            get { return contentOffset; }
            set
            {
                if (contentOffset == value) return;
                contentOffset = value;
                if (Delegate != null) Delegate.Scrolled(this);
                var handler = Scrolled;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        public override CGRect Bounds { get { return new CGRect(ContentOffset, Frame.Size); } set { base.Bounds = value; ContentOffset = value.Location; } }

        public event EventHandler Scrolled;

        /// <summary>
        /// Moves at once and tells the delegate straight away even when animated is true, where
        /// UIKit animates the scroll and reports each step of it.
        /// </summary>
        public virtual void SetContentOffset(CGPoint contentOffset, bool animated) { ContentOffset = contentOffset; }

        public virtual void ScrollRectToVisible(CGRect rect, bool animated)
        {
            var offset = ContentOffset;
            if (rect.Bottom > offset.Y + Frame.Height) offset.Y = rect.Bottom - Frame.Height;
            if (rect.Y < offset.Y) offset.Y = rect.Y;
            if (rect.Right > offset.X + Frame.Width) offset.X = rect.Right - Frame.Width;
            if (rect.X < offset.X) offset.X = rect.X;
            ContentOffset = offset;
        }

        /// <summary>
        /// Empty here; UIKit briefly shows the scroll indicators.
        /// </summary>
        public virtual void FlashScrollIndicators() { }
    }

    [Register("UIScrollViewDelegate")]
    public class UIScrollViewDelegate : NSObject
    {
        public UIScrollViewDelegate() { }
        public UIScrollViewDelegate(IntPtr handle) : base(handle) { }

        public virtual void Scrolled(UIScrollView scrollView) { }
        public virtual void DraggingStarted(UIScrollView scrollView) { }
        public virtual void DecelerationEnded(UIScrollView scrollView) { }
    }
}

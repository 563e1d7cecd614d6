// Stand-in for Apple's UIKit base view (UIView): it keeps its frame, subviews, colours and visibility.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIView")]
    public class UIView : UIResponder
    {
        private readonly List<UIView> subviews = new List<UIView>();
        private CGRect frame;

        public UIView() { }
        public UIView(CGRect frame) { this.frame = frame; }
        public UIView(NSObjectFlag t) : base(t) { }
        public UIView(IntPtr handle) : base(handle) { }
        public UIView(NSCoder coder) : base(coder) { }

        public virtual CGRect Frame { get { return frame; } set { frame = value; } }
        public virtual CGRect Bounds { get { return new CGRect(CGPoint.Empty, Frame.Size); } set { Frame = new CGRect(Frame.Location, value.Size); } }
        public virtual UIView Superview { get; private set; }
        public virtual UIView[] Subviews { get { return subviews.ToArray(); } }
        public virtual UIWindow Window { get { var view = this; while (view != null && !(view is UIWindow)) view = view.Superview; return view as UIWindow; } }
        public virtual bool Hidden { get; set; }
        public virtual nfloat Alpha { get; set; } = 1;
        public virtual UIColor BackgroundColor { get; set; }
        public virtual nint Tag { get; set; }

        public virtual void AddSubview(UIView view)
        {
            if (view == null) return;
            view.RemoveFromSuperview();
            subviews.Add(view);
            view.Superview = this;
            view.MovedToSuperview();
        }

        public virtual void InsertSubview(UIView view, nint atIndex)
        {
            view.RemoveFromSuperview();
            subviews.Insert(Math.Min((int)atIndex, subviews.Count), view);
            view.Superview = this;
            view.MovedToSuperview();
        }

        public virtual void RemoveFromSuperview()
        {
            if (Superview == null) return;
            Superview.subviews.Remove(this);
            Superview = null;
            MovedToSuperview();
        }

        public virtual void MovedToSuperview() { }
        public virtual void LayoutSubviews() { }
        public virtual void SetNeedsLayout() { }
        public virtual void LayoutIfNeeded() { LayoutSubviews(); }

        public UIView ViewWithTag(nint tag)
        {
            if (Tag == tag) return this;
            return subviews.Select(o => o.ViewWithTag(tag)).FirstOrDefault(o => o != null);
        }
    }
}

// Stand-in for Apple's UIKit base view (UIView): it keeps its frame, subviews, colours, visibility, gesture
// recognizers and constraints; animations run their blocks at once and then their completion.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoreAnimation;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIView")]
    public class UIView : UIResponder
    {
        public static readonly CGSize UILayoutFittingCompressedSize = CGSize.Empty;

        private readonly List<UIView> subviews = new List<UIView>();
        private readonly List<UIGestureRecognizer> recognizers = new List<UIGestureRecognizer>();
        private readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint>();
        private CGRect frame;
        private UIColor tintColor;
        private CALayer layer;

        public UIView() { }
        public UIView(CGRect frame) { this.frame = frame; }
        public UIView(NSObjectFlag t) : base(t) { }
        public UIView(IntPtr handle) : base(handle) { }
        public UIView(NSCoder coder) : base(coder) { var value = coder.DecodeObject("frame") as NSObjectValue; if (value != null) frame = (CGRect)value.Value; }

        public override void EncodeTo(NSCoder coder) { base.EncodeTo(coder); coder.Encode(new NSObjectValue(frame), "frame"); }

        public virtual CGRect Frame
        {
            get { return frame; }
            set
            {
                var resized = frame.Size != value.Size;
                var old = frame.Size;
                frame = value;
                if (layer != null) layer.Frame = value;
                if (resized) ResizeSubviews(old);
            }
        }

        /// <summary>
        /// Bounds origin is always zero here, and setting it keeps the frame's origin; UIKit keeps
        /// a set bounds origin and resizes about the centre.
        /// </summary>
        public virtual CGRect Bounds { get { return new CGRect(CGPoint.Empty, Frame.Size); } set { Frame = new CGRect(Frame.Location, value.Size); } }
        public virtual CGPoint Center { get { return new CGPoint(Frame.GetMidX(), Frame.GetMidY()); } set { Frame = new CGRect(value.X - Frame.Width / 2, value.Y - Frame.Height / 2, Frame.Width, Frame.Height); } }
        public virtual UIView MaskView { get; set; }
        public virtual CALayer Layer { get { return layer ?? (layer = new CALayer { Frame = frame }); } }
        public virtual UIView Superview { get; private set; }
        public virtual UIView[] Subviews { get { return subviews.ToArray(); } }
        public virtual UIWindow Window { get { var view = this; while (view != null && !(view is UIWindow)) view = view.Superview; return view as UIWindow; } }
        public override UIResponder NextResponder { get { return (UIResponder)Controller ?? Superview; } }
        internal UIViewController Controller { get; set; }
        public virtual bool Hidden { get; set; }
        public virtual nfloat Alpha { get; set; } = 1;
        public virtual UIColor BackgroundColor { get; set; }
        /// <summary>
        /// With no colour set on this view or any superview this gives null; UIKit falls back to
        /// the system tint colour.
        /// </summary>
        public virtual UIColor TintColor { get { return tintColor ?? (Superview != null ? Superview.TintColor : null); } set { tintColor = value; } }
        public virtual nint Tag { get; set; }
        public virtual bool Opaque { get; set; }
        public virtual bool ClipsToBounds { get; set; }
        public virtual bool UserInteractionEnabled { get; set; } = true;
        public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;
        public virtual UIViewAutoresizing AutoresizingMask { get; set; }
        public virtual UIViewContentMode ContentMode { get; set; }
        public virtual CGAffineTransform Transform { get; set; } = CGAffineTransform.MakeIdentity();
        public virtual UIGestureRecognizer[] GestureRecognizers { get { return recognizers.ToArray(); } }
        public virtual NSLayoutConstraint[] Constraints { get { return constraints.ToArray(); } }
        public virtual CGSize IntrinsicContentSize { get { return CGSize.Empty; } }
        public override bool CanBecomeFirstResponder { get { return false; } }

        public virtual void AddSubview(UIView view)
        {
            if (view == null) return;
            view.RemoveFromSuperview();
            view.WillMoveToSuperview(this);
            subviews.Add(view);
            view.Superview = this;
            // MovedToWindow is never called by this stub, unlike UIKit, which calls it when a view
            // enters or leaves a window.
            view.MovedToSuperview();
        }

        public void Add(UIView view) { AddSubview(view); }
        public void AddSubviews(params UIView[] views) { foreach (var view in views) AddSubview(view); }

        public virtual void InsertSubview(UIView view, nint atIndex)
        {
            view.RemoveFromSuperview();
            view.WillMoveToSuperview(this);
            subviews.Insert(Math.Min((int)atIndex, subviews.Count), view);
            view.Superview = this;
            view.MovedToSuperview();
        }

        public virtual void InsertSubviewBelow(UIView view, UIView siblingSubview) { InsertSubview(view, Math.Max(0, subviews.IndexOf(siblingSubview))); }

        public virtual void BringSubviewToFront(UIView view) { if (subviews.Remove(view)) subviews.Add(view); }
        public virtual bool IsDescendantOfView(UIView view) { for (var v = this; v != null; v = v.Superview) if (v == view) return true; return false; }

        public virtual void RemoveFromSuperview()
        {
            if (Superview == null) return;
            WillMoveToSuperview(null);
            Superview.subviews.Remove(this);
            Superview = null;
            MovedToSuperview();
        }

        public virtual void WillMoveToSuperview(UIView newsuper) { }
        public virtual void MovedToSuperview() { }
        public virtual void MovedToWindow() { }
        public virtual void LayoutSubviews() { }
        public virtual void SetNeedsLayout() { }
        public virtual void SetNeedsUpdateConstraints() { }
        public virtual void UpdateConstraintsIfNeeded() { }
        /// <summary>
        /// Lays out at once every time, since SetNeedsLayout does nothing here; UIKit lays out only
        /// views marked as needing it.
        /// </summary>
        public virtual void LayoutIfNeeded() { LayoutSubviews(); foreach (var view in subviews.ToArray()) view.LayoutIfNeeded(); }
        public virtual void Draw(CGRect rect) { }
        public virtual void AwakeFromNib() { }
        public virtual CGSize SizeThatFits(CGSize size) { return Frame.Size; }
        public virtual void SizeToFit() { Frame = new CGRect(Frame.Location, SizeThatFits(Frame.Size)); }
        public virtual CGSize SystemLayoutSizeFittingSize(CGSize size) { return SizeThatFits(size); }

        public virtual bool PointInside(CGPoint point, UIEvent uievent) { return Bounds.Contains(point); }

        public virtual UIView HitTest(CGPoint point, UIEvent uievent)
        {
            if (Hidden || !UserInteractionEnabled || Alpha < 0.01f || !PointInside(point, uievent)) return null;
            for (var i = subviews.Count - 1; i >= 0; i--)
            {
                var hit = subviews[i].HitTest(ConvertPointToView(point, subviews[i]), uievent);
                if (hit != null) return hit;
            }
            return this;
        }

        private CGPoint Origin()
        {
            nfloat x = 0, y = 0;
            for (var view = this; view.Superview != null; view = view.Superview)
            {
                x += view.Frame.X - view.Superview.Bounds.X;
                y += view.Frame.Y - view.Superview.Bounds.Y;
            }
            return new CGPoint(x, y);
        }

        public virtual CGPoint ConvertPointToView(CGPoint point, UIView toView)
        {
            var from = Origin();
            var to = toView != null ? toView.Origin() : CGPoint.Empty;
            return new CGPoint(point.X + from.X - to.X, point.Y + from.Y - to.Y);
        }

        public virtual CGPoint ConvertPointFromView(CGPoint point, UIView fromView)
        {
            var from = fromView != null ? fromView.Origin() : CGPoint.Empty;
            var to = Origin();
            return new CGPoint(point.X + from.X - to.X, point.Y + from.Y - to.Y);
        }
        public virtual CGRect ConvertRectFromView(CGRect rect, UIView fromView) { return new CGRect(ConvertPointFromView(rect.Location, fromView), rect.Size); }

        public virtual void AddGestureRecognizer(UIGestureRecognizer gestureRecognizer) { recognizers.Add(gestureRecognizer); gestureRecognizer.View = this; }
        public virtual void RemoveGestureRecognizer(UIGestureRecognizer gestureRecognizer) { if (recognizers.Remove(gestureRecognizer)) gestureRecognizer.View = null; }

        /// <summary>
        /// Constraints are only kept; nothing here lays views out from them as UIKit's Auto Layout
        /// does.
        /// </summary>
        public virtual void AddConstraint(NSLayoutConstraint constraint) { constraints.Add(constraint); }
        public virtual void RemoveConstraint(NSLayoutConstraint constraint) { constraints.Remove(constraint); }

        public virtual bool EndEditing(bool force)
        {
            if (IsFirstResponder) return ResignFirstResponder();
            return subviews.ToArray().All(o => o.EndEditing(force));
        }

        public virtual void TouchesBegan(NSSet touches, UIEvent evt) { }
        public virtual void TouchesEnded(NSSet touches, UIEvent evt) { }

        public UIView ViewWithTag(nint tag)
        {
            if (Tag == tag) return this;
            return subviews.Select(o => o.ViewWithTag(tag)).FirstOrDefault(o => o != null);
        }

        private void ResizeSubviews(CGSize old)
        {
            nfloat dw = frame.Width - old.Width, dh = frame.Height - old.Height;
            foreach (var view in subviews)
            {
                var mask = view.AutoresizingMask;
                var f = view.Frame;
                // With width and left margin both flexible, UIKit shares the change between them;
                // here the width takes it all (100 to 140 wide: width +40), and flexible right or
                // bottom margins are ignored.
                if ((mask & UIViewAutoresizing.FlexibleWidth) != 0) f.Width += dw;
                else if ((mask & UIViewAutoresizing.FlexibleLeftMargin) != 0) f.X += dw;
                if ((mask & UIViewAutoresizing.FlexibleHeight) != 0) f.Height += dh;
                else if ((mask & UIViewAutoresizing.FlexibleTopMargin) != 0) f.Y += dh;
                if (f != view.Frame) view.Frame = f;
            }
        }

        public static void Animate(double duration, Action animation) { Animate(duration, 0, 0, animation, null); }
        public static void Animate(double duration, Action animation, Action completion) { Animate(duration, 0, 0, animation, completion); }

        // The changes apply at once; a delayed animation applies on the main-thread queue once its delay has passed.
        public static void Animate(double duration, double delay, UIViewAnimationOptions options, Action animation, Action completion)
        {
            Action run = () => { if (animation != null) animation(); if (completion != null) completion(); };

            if (delay > 0)
                Task.Delay(TimeSpan.FromSeconds(delay)).ContinueWith(_ => MainThread.BeginInvoke(run));
            else
                run();
        }

        public static Task<bool> AnimateNotifyAsync(double duration, Action animation) { return AnimateNotifyAsync(duration, 0, 0, animation); }

        /// <summary>
        /// The delay is ignored here and the changes apply at once, unlike UIKit, which waits for
        /// it.
        /// </summary>
        public static Task<bool> AnimateNotifyAsync(double duration, double delay, UIViewAnimationOptions options, Action animation)
        {
            if (animation != null) animation();
            return Task.FromResult(true);
        }

        public static Task<bool> AnimateNotifyAsync(double duration, double delay, nfloat springWithDampingRatio, nfloat initialSpringVelocity, UIViewAnimationOptions options, Action animations)
        {
            return AnimateNotifyAsync(duration, delay, options, animations);
        }

        public static void Transition(UIView withView, double duration, UIViewAnimationOptions options, Action animation, Action completion)
        {
            Animate(duration, 0, options, animation, completion);
        }

        public static void Transition(UIView fromView, UIView toView, double duration, UIViewAnimationOptions options, Action completion)
        {
            // The ShowHideTransitionViews option is ignored; UIKit then hides fromView and shows
            // toView instead of swapping them in the hierarchy.
            Animate(duration, 0, options, () =>
            {
                var parent = fromView.Superview;
                if (parent != null)
                {
                    parent.AddSubview(toView);
                    fromView.RemoveFromSuperview();
                }
            }, completion);
        }

        /// <summary>
        /// These do nothing, so changes made between BeginAnimations and CommitAnimations apply at
        /// once, where UIKit animates them on commit.
        /// </summary>
        public static void BeginAnimations(string animation) { }
        public static void CommitAnimations() { }
        public static void SetAnimationDuration(double duration) { }
        public static void SetAnimationCurve(UIViewAnimationCurve curve) { }
        public static void SetAnimationBeginsFromCurrentState(bool fromCurrentState) { }
    }
}

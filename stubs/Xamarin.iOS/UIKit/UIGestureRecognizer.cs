// Stand-in for Apple's UIKit gesture recognizers, touches and events (UIGestureRecognizer and its tap, pan,
// swipe, long-press and screen-edge kinds, UIGestureRecognizerDelegate, UITouch, UIEvent). A recognizer sends its
// actions when its State moves to Began, Changed, Ended (Recognized) or Cancelled, as a touch sequence would make it;
// before it begins, its delegate's ShouldBegin may make it fail.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    [Register("UIGestureRecognizer")]
    public class UIGestureRecognizer : NSObject
    {
        private readonly List<Action> actions = new List<Action>();
        private UIGestureRecognizerState state;

        public UIGestureRecognizer() { }
        public UIGestureRecognizer(Action action) { AddTarget(action); }
        public UIGestureRecognizer(NSObject target, Selector action) { AddTarget(target, action); }
        public UIGestureRecognizer(IntPtr handle) : base(handle) { }

        public virtual UIView View { get; internal set; }
        public virtual UIGestureRecognizerDelegate Delegate { get; set; }
        public virtual bool Enabled { get; set; } = true;
        /// <summary>
        /// Gives 1 whenever the recognizer is past Possible and not Failed, however many touches
        /// there are, while UIKit counts the touches the recognizer is tracking.
        /// </summary>
        public virtual nint NumberOfTouches { get { return state == UIGestureRecognizerState.Possible || state == UIGestureRecognizerState.Failed ? 0 : 1; } }

        // Where the touch is, in the window's coordinates; set by whoever plays the touch sequence.
        public CGPoint Location { get; set; }

        public virtual UIGestureRecognizerState State
        {
            get { return state; }
            set
            {
                if (!Enabled) return;
                if (state == UIGestureRecognizerState.Possible && (value == UIGestureRecognizerState.Began || value == UIGestureRecognizerState.Ended)
                    && Delegate != null && !Delegate.ShouldBegin(this))
                    value = UIGestureRecognizerState.Failed;
                state = value;
                if (value == UIGestureRecognizerState.Began || value == UIGestureRecognizerState.Changed || value == UIGestureRecognizerState.Ended || value == UIGestureRecognizerState.Cancelled)
                    foreach (var action in actions.ToArray()) action();
                if (value == UIGestureRecognizerState.Ended || value == UIGestureRecognizerState.Cancelled || value == UIGestureRecognizerState.Failed)
                    Reset();
            }
        }

        public void AddTarget(Action action) { actions.Add(action); }
        public void AddTarget(NSObject target, Selector action) { actions.Add(() => UIApplication.SharedApplication.SendAction(action, target, this, null)); }

        public virtual CGPoint LocationInView(UIView view) { return view != null ? view.ConvertPointFromView(Location, null) : Location; }
        public virtual void Reset() { state = UIGestureRecognizerState.Possible; }
        public virtual void TouchesBegan(NSSet touches, UIEvent evt) { }
        public virtual void TouchesEnded(NSSet touches, UIEvent evt) { }
    }

    [Register("UITapGestureRecognizer")]
    public class UITapGestureRecognizer : UIGestureRecognizer
    {
        public UITapGestureRecognizer() { }
        public UITapGestureRecognizer(Action action) : base(action) { }
        public UITapGestureRecognizer(Action<UITapGestureRecognizer> action) { AddTarget(() => action(this)); }
        public UITapGestureRecognizer(NSObject target, Selector action) : base(target, action) { }

        /// <summary>
        /// Stored only: this stub counts no taps and fires when a caller sets State, whereas UIKit
        /// waits for this many taps before it recognizes.
        /// </summary>
        public virtual nuint NumberOfTapsRequired { get; set; } = 1;
        public virtual nuint NumberOfTouchesRequired { get; set; } = 1;
    }

    [Register("UIPanGestureRecognizer")]
    public class UIPanGestureRecognizer : UIGestureRecognizer
    {
        private CGPoint translation;

        public UIPanGestureRecognizer() { }
        public UIPanGestureRecognizer(Action action) : base(action) { }
        public UIPanGestureRecognizer(Action<UIPanGestureRecognizer> action) { AddTarget(() => action(this)); }
        public UIPanGestureRecognizer(NSObject target, Selector action) : base(target, action) { }

        public virtual nuint MinimumNumberOfTouches { get; set; } = 1;
        public virtual nuint MaximumNumberOfTouches { get; set; } = nuint.MaxValue;

        // The finger's speed, in points per second in the window; set with the touch sequence.
        public CGPoint Velocity { get; set; }

        /// <summary>
        /// The view argument is ignored, so the stored translation comes back exactly as set, while
        /// UIKit gives it in the coordinate system of the given view.
        /// </summary>
        public virtual CGPoint TranslationInView(UIView view) { return translation; }
        public virtual void SetTranslation(CGPoint translation, UIView view) { this.translation = translation; }
        /// <summary>
        /// Also ignores the view and returns the Velocity a caller set, where UIKit works the
        /// velocity out from the touches and gives it in that view's coordinates.
        /// </summary>
        public virtual CGPoint VelocityInView(UIView view) { return Velocity; }
        public override void Reset() { base.Reset(); translation = CGPoint.Empty; }
    }

    [Register("UIScreenEdgePanGestureRecognizer")]
    public class UIScreenEdgePanGestureRecognizer : UIPanGestureRecognizer
    {
        public UIScreenEdgePanGestureRecognizer() { }
        public UIScreenEdgePanGestureRecognizer(Action action) : base(action) { }

        public virtual UIRectEdge Edges { get; set; }
    }

    [Register("UISwipeGestureRecognizer")]
    public class UISwipeGestureRecognizer : UIGestureRecognizer
    {
        public UISwipeGestureRecognizer() { }
        public UISwipeGestureRecognizer(Action action) : base(action) { }
        public UISwipeGestureRecognizer(Action<UISwipeGestureRecognizer> action) { AddTarget(() => action(this)); }

        public virtual UISwipeGestureRecognizerDirection Direction { get; set; } = UISwipeGestureRecognizerDirection.Right;
        public virtual nuint NumberOfTouchesRequired { get; set; } = 1;
    }

    [Register("UILongPressGestureRecognizer")]
    public class UILongPressGestureRecognizer : UIGestureRecognizer
    {
        public UILongPressGestureRecognizer() { }
        public UILongPressGestureRecognizer(Action action) : base(action) { }
        public UILongPressGestureRecognizer(Action<UILongPressGestureRecognizer> action) { AddTarget(() => action(this)); }

        public virtual double MinimumPressDuration { get; set; } = 0.5;
    }

    [Register("UIGestureRecognizerDelegate")]
    public class UIGestureRecognizerDelegate : NSObject
    {
        public UIGestureRecognizerDelegate() { }
        public UIGestureRecognizerDelegate(IntPtr handle) : base(handle) { }

        public virtual bool ShouldBegin(UIGestureRecognizer recognizer) { return true; }
        public virtual bool ShouldReceiveTouch(UIGestureRecognizer recognizer, UITouch touch) { return true; }
        public virtual bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer) { return false; }
    }

    [Register("UITouch")]
    public class UITouch : NSObject
    {
        public UITouch() { }
        public UITouch(UIView view, CGPoint location) { View = view; Location = location; PreviousLocation = location; }

        public virtual UIView View { get; set; }
        public virtual UIWindow Window { get { return View != null ? View.Window : null; } }
        public virtual UITouchPhase Phase { get; set; }
        public virtual nint TapCount { get; set; } = 1;
        public virtual double Timestamp { get; set; }
        public CGPoint Location { get; set; }
        public CGPoint PreviousLocation { get; set; }

        public virtual CGPoint LocationInView(UIView view) { return view != null ? view.ConvertPointFromView(Location, null) : Location; }
        public virtual CGPoint PreviousLocationInView(UIView view) { return view != null ? view.ConvertPointFromView(PreviousLocation, null) : PreviousLocation; }
    }

    [Register("UIEvent")]
    public class UIEvent : NSObject
    {
        public UIEvent() { }
        public UIEvent(NSSet touches) { AllTouches = touches; }

        public virtual NSSet AllTouches { get; private set; }
        public virtual double Timestamp { get; set; }
    }
}

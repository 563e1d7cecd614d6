// Stand-in for Apple's UIKit control base (UIControl): handlers registered for control events run when the
// control sends those events (SendActionForControlEvents), which is what a touch on a real control does.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    [Register("UIControl")]
    public class UIControl : UIView
    {
        private readonly List<KeyValuePair<UIControlEvent, EventHandler>> targets = new List<KeyValuePair<UIControlEvent, EventHandler>>();

        public UIControl() { }
        public UIControl(CGRect frame) : base(frame) { }
        public UIControl(NSObjectFlag t) : base(t) { }
        public UIControl(IntPtr handle) : base(handle) { }
        public UIControl(NSCoder coder) : base(coder) { }

        public virtual bool Enabled { get; set; } = true;
        public virtual bool Selected { get; set; }
        public virtual bool Highlighted { get; set; }
        public virtual bool TouchInside { get; private set; }
        public virtual UIControlContentHorizontalAlignment HorizontalAlignment { get; set; }
        public virtual UIControlContentVerticalAlignment VerticalAlignment { get; set; }

        public virtual UIControlState State
        {
            get { return (Enabled ? 0 : UIControlState.Disabled) | (Selected ? UIControlState.Selected : 0) | (Highlighted ? UIControlState.Highlighted : 0); }
        }

        public void AddTarget(EventHandler notification, UIControlEvent events) { targets.Add(new KeyValuePair<UIControlEvent, EventHandler>(events, notification)); }

        public void AddTarget(NSObject target, Selector sel, UIControlEvent events)
        {
            var method = target.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttributes(typeof(ExportAttribute), true).Cast<ExportAttribute>().Any(a => a.Selector == sel.Name));
            if (method != null)
                AddTarget((s, e) => method.Invoke(target, method.GetParameters().Length == 0 ? null : new object[] { s }), events);
        }

        public void RemoveTarget(EventHandler notification, UIControlEvent events)
        {
            var index = targets.FindIndex(o => o.Key == events && o.Value == notification);
            if (index >= 0) targets.RemoveAt(index);
        }

        public virtual void SendActionForControlEvents(UIControlEvent events)
        {
            if (!Enabled) return;
            foreach (var target in targets.ToArray())
                if ((target.Key & events) != 0)
                    target.Value(this, EventArgs.Empty);
        }

        public virtual bool BeginTracking(UITouch uitouch, UIEvent uievent) { TouchInside = true; return true; }
        public virtual bool ContinueTracking(UITouch uitouch, UIEvent uievent) { return true; }
        public virtual void EndTracking(UITouch uitouch, UIEvent uievent) { TouchInside = false; }
        public virtual void CancelTracking(UIEvent uievent) { TouchInside = false; }

        public event EventHandler TouchDown { add { AddTarget(value, UIControlEvent.TouchDown); } remove { RemoveTarget(value, UIControlEvent.TouchDown); } }
        public event EventHandler TouchUpInside { add { AddTarget(value, UIControlEvent.TouchUpInside); } remove { RemoveTarget(value, UIControlEvent.TouchUpInside); } }
        public event EventHandler TouchUpOutside { add { AddTarget(value, UIControlEvent.TouchUpOutside); } remove { RemoveTarget(value, UIControlEvent.TouchUpOutside); } }
        public event EventHandler TouchCancel { add { AddTarget(value, UIControlEvent.TouchCancel); } remove { RemoveTarget(value, UIControlEvent.TouchCancel); } }
        public event EventHandler ValueChanged { add { AddTarget(value, UIControlEvent.ValueChanged); } remove { RemoveTarget(value, UIControlEvent.ValueChanged); } }
        public event EventHandler EditingDidBegin { add { AddTarget(value, UIControlEvent.EditingDidBegin); } remove { RemoveTarget(value, UIControlEvent.EditingDidBegin); } }
        public event EventHandler EditingChanged { add { AddTarget(value, UIControlEvent.EditingChanged); } remove { RemoveTarget(value, UIControlEvent.EditingChanged); } }
        public event EventHandler EditingDidEnd { add { AddTarget(value, UIControlEvent.EditingDidEnd); } remove { RemoveTarget(value, UIControlEvent.EditingDidEnd); } }
        public event EventHandler EditingDidEndOnExit { add { AddTarget(value, UIControlEvent.EditingDidEndOnExit); } remove { RemoveTarget(value, UIControlEvent.EditingDidEndOnExit); } }
        public event EventHandler AllEditingEvents { add { AddTarget(value, UIControlEvent.AllEditingEvents); } remove { RemoveTarget(value, UIControlEvent.AllEditingEvents); } }
        public event EventHandler AllTouchEvents { add { AddTarget(value, UIControlEvent.AllTouchEvents); } remove { RemoveTarget(value, UIControlEvent.AllTouchEvents); } }
    }

    [Register("UIButton")]
    public class UIButton : UIControl
    {
        private readonly Dictionary<UIControlState, string> titles = new Dictionary<UIControlState, string>();
        private readonly Dictionary<UIControlState, UIColor> titleColors = new Dictionary<UIControlState, UIColor>();
        private readonly Dictionary<UIControlState, UIImage> images = new Dictionary<UIControlState, UIImage>();
        private readonly Dictionary<UIControlState, UIImage> backgroundImages = new Dictionary<UIControlState, UIImage>();
        private readonly Dictionary<UIControlState, UIColor> shadowColors = new Dictionary<UIControlState, UIColor>();
        private UILabel titleLabel;
        private UIImageView imageView;

        public UIButton() { }
        public UIButton(CGRect frame) : base(frame) { }
        public UIButton(UIButtonType type) { ButtonType = type; }
        public UIButton(NSObjectFlag t) : base(t) { }
        public UIButton(IntPtr handle) : base(handle) { }
        public UIButton(NSCoder coder) : base(coder) { }

        public static UIButton FromType(UIButtonType type) { return new UIButton(type); }

        public virtual UIButtonType ButtonType { get; private set; }
        public virtual UILabel TitleLabel { get { if (titleLabel == null) { titleLabel = new UILabel(); AddSubview(titleLabel); } titleLabel.Text = CurrentTitle; return titleLabel; } }
        public virtual UIImageView ImageView { get { if (imageView == null) { imageView = new UIImageView(); AddSubview(imageView); } imageView.Image = CurrentImage; return imageView; } }
        public virtual string CurrentTitle { get { return Pick(titles); } }
        public virtual UIColor CurrentTitleColor { get { return Pick(titleColors); } }
        public virtual UIImage CurrentImage { get { return Pick(images); } }
        public virtual UIImage CurrentBackgroundImage { get { return Pick(backgroundImages); } }
        public virtual UIColor CurrentTitleShadowColor { get { return Pick(shadowColors); } }
        public virtual UIFont Font { get { return TitleLabel.Font; } set { TitleLabel.Font = value; } }
        public virtual UIEdgeInsets ImageEdgeInsets { get; set; }

        private T Pick<T>(Dictionary<UIControlState, T> values)
        {
            T value;
            return values.TryGetValue(State, out value) || values.TryGetValue(UIControlState.Normal, out value) ? value : default(T);
        }

        /// <summary>
        /// With no title set for the given state, this gives null, whereas UIKit falls back to the
        /// normal-state title. TitleColor below behaves the same way.
        /// </summary>
        public virtual string Title(UIControlState state) { string value; return titles.TryGetValue(state, out value) ? value : null; }
        public virtual UIColor TitleColor(UIControlState state) { UIColor value; return titleColors.TryGetValue(state, out value) ? value : null; }

        public virtual void SetTitle(string title, UIControlState forState) { titles[forState] = title; if (titleLabel != null) titleLabel.Text = CurrentTitle; }
        /// <summary>
        /// Storing a title colour here changes no label colour, unlike UIKit, which applies it to
        /// the title label when the state matches.
        /// </summary>
        public virtual void SetTitleColor(UIColor color, UIControlState forState) { titleColors[forState] = color; }
        public virtual void SetTitleShadowColor(UIColor color, UIControlState forState) { shadowColors[forState] = color; }
        public virtual void SetImage(UIImage image, UIControlState forState) { images[forState] = image; }
        public virtual void SetBackgroundImage(UIImage image, UIControlState forState) { backgroundImages[forState] = image; }
    }

    [Register("UISwitch")]
    public class UISwitch : UIControl
    {
        public UISwitch() { }
        public UISwitch(CGRect frame) : base(frame) { }
        public UISwitch(IntPtr handle) : base(handle) { }

        public virtual bool On { get; set; }

        // A user's flip: the new state, then ValueChanged when it changed.
        public virtual void SetState(bool newState, bool animated)
        {
            var changed = On != newState;
            On = newState;
            // Here a change made through SetState sends ValueChanged, unlike UIKit, where setting
            // a switch's state in code sends no event.
            if (changed) SendActionForControlEvents(UIControlEvent.ValueChanged);
        }
    }

    [Register("UISlider")]
    public class UISlider : UIControl
    {
        private float value;

        public UISlider() { }
        public UISlider(CGRect frame) : base(frame) { }
        public UISlider(IntPtr handle) : base(handle) { }

        public virtual float MinValue { get; set; }
        public virtual float MaxValue { get; set; } = 1;
        public virtual float Value { get { return value; } set { this.value = Math.Max(MinValue, Math.Min(MaxValue, value)); } }

        public virtual void SetValue(float value, bool animated) { Value = value; }
    }

    [Register("UIStepper")]
    public class UIStepper : UIControl
    {
        private double value;

        public UIStepper() { }
        public UIStepper(CGRect frame) : base(frame) { }
        public UIStepper(IntPtr handle) : base(handle) { }

        public virtual double MinimumValue { get; set; }
        public virtual double MaximumValue { get; set; } = 100;
        public virtual double Value { get { return value; } set { this.value = Math.Max(MinimumValue, Math.Min(MaximumValue, value)); } }
    }

    [Register("UISegmentedControl")]
    public class UISegmentedControl : UIControl
    {
        private readonly List<string> segments = new List<string>();
        private readonly Dictionary<nint, UIImage> images = new Dictionary<nint, UIImage>();

        public UISegmentedControl() { }
        public UISegmentedControl(CGRect frame) : base(frame) { }
        public UISegmentedControl(params string[] strings) { segments.AddRange(strings); }
        public UISegmentedControl(IntPtr handle) : base(handle) { }

        public virtual nint NumberOfSegments { get { return segments.Count; } }
        public virtual nint SelectedSegment { get; set; } = -1;
        public virtual UISegmentedControlStyle ControlStyle { get; set; }

        public virtual void InsertSegment(string title, nint pos, bool animated) { segments.Insert(Math.Max(0, Math.Min((int)pos, segments.Count)), title); }
        public virtual void RemoveAllSegments() { segments.Clear(); SelectedSegment = -1; }
        public virtual string TitleAt(nint segment) { return segments[(int)segment]; }
        public virtual void SetTitle(string title, nint segment) { segments[(int)segment] = title; }
        public virtual void SetImage(UIImage image, nint segment) { images[segment] = image; }
        public virtual UIImage ImageAt(nint segment) { UIImage image; return images.TryGetValue(segment, out image) ? image : null; }
        /// <summary>
        /// Segment widths and per-segment enabled flags are dropped here, whereas UIKit applies
        /// them to the segment.
        /// </summary>
        public virtual void SetWidth(nfloat width, nint segment) { }
        public virtual void SetEnabled(bool enabled, nint segment) { }
    }

    [Register("UIDatePicker")]
    public class UIDatePicker : UIControl
    {
        public UIDatePicker() { }
        public UIDatePicker(CGRect frame) : base(frame) { }
        public UIDatePicker(IntPtr handle) : base(handle) { }

        public virtual NSDate Date { get; set; } = NSDate.Now;
        public virtual UIDatePickerMode Mode { get; set; } = UIDatePickerMode.DateAndTime;
        public virtual NSDate MinimumDate { get; set; }
        public virtual NSDate MaximumDate { get; set; }
        public virtual NSCalendar Calendar { get; set; } = NSCalendar.CurrentCalendar;
        public virtual NSTimeZone TimeZone { get; set; }

        public virtual void SetDate(NSDate date, bool animated) { Date = date; }
    }

    [Register("UIPageControl")]
    public class UIPageControl : UIControl
    {
        private nint currentPage;

        public UIPageControl() { }
        public UIPageControl(CGRect frame) : base(frame) { }
        public UIPageControl(IntPtr handle) : base(handle) { }

        public virtual nint Pages { get; set; }
        public virtual nint CurrentPage { get { return currentPage; } set { currentPage = Math.Max(0, Math.Min((int)value, (int)Pages - 1)); } }
        public virtual bool HidesForSinglePage { get; set; }
        public virtual UIColor PageIndicatorTintColor { get; set; }
        public virtual UIColor CurrentPageIndicatorTintColor { get; set; }
    }

    // Pulling the scroll view it sits in down past its threshold starts refreshing and sends ValueChanged.
    [Register("UIRefreshControl")]
    public class UIRefreshControl : UIControl
    {
        private const int PullThreshold = -60;
        private UIScrollView scrollView;

        public UIRefreshControl() { Frame = new CGRect(0, PullThreshold, 320, -PullThreshold); }
        public UIRefreshControl(IntPtr handle) : base(handle) { }

        public virtual bool Refreshing { get; private set; }

        public virtual void BeginRefreshing() { Refreshing = true; }
        public virtual void EndRefreshing() { Refreshing = false; }

        public override void MovedToSuperview()
        {
            base.MovedToSuperview();
            if (scrollView != null) scrollView.Scrolled -= Pulled;
            scrollView = Superview as UIScrollView;
            if (scrollView != null) scrollView.Scrolled += Pulled;
        }

        private void Pulled(object sender, EventArgs e)
        {
            if (Refreshing || !Enabled || scrollView.ContentOffset.Y > PullThreshold) return;
            Refreshing = true;
            SendActionForControlEvents(UIControlEvent.ValueChanged);
        }
    }
}

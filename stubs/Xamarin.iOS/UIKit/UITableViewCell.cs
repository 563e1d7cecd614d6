// Stand-in for Apple's UIKit table view cells (UITableViewCell, UITableViewHeaderFooterView,
// UITableViewRowAction and the cell enums): cells keep their labels, image view, content view, accessory,
// selection and editing state.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    /// <summary>
    /// Labels, the image view and the content view are created on first access. SetSelected and
    /// SetEditing only store the flag and ignore the animated argument, whereas UIKit also updates
    /// the cell's look and layout.
    /// </summary>
    public enum UITableViewCellStyle : long { Default, Value1, Value2, Subtitle }
    public enum UITableViewCellAccessory : long { None, DisclosureIndicator, DetailDisclosureButton, Checkmark, DetailButton }
    public enum UITableViewCellEditingStyle : long { None, Delete, Insert }
    public enum UITableViewCellSelectionStyle : long { None, Blue, Gray, Default }
    public enum UITableViewRowActionStyle : long { Default, Destructive = Default, Normal }

    [Register("UITableViewCell")]
    public class UITableViewCell : UIView
    {
        private UILabel textLabel, detailTextLabel;
        private UIImageView imageView;
        private UIView contentView;

        public UITableViewCell() { }
        public UITableViewCell(CGRect frame) : base(frame) { }
        public UITableViewCell(NSObjectFlag t) : base(t) { }
        public UITableViewCell(IntPtr handle) : base(handle) { }
        public UITableViewCell(UITableViewCellStyle style, string reuseIdentifier) { Style = style; ReuseIdentifier = reuseIdentifier; }
        public UITableViewCell(UITableViewCellStyle style, NSString reuseIdentifier) : this(style, (string)reuseIdentifier) { }

        public UITableViewCellStyle Style { get; private set; }
        public virtual string ReuseIdentifier { get; internal set; }
        public virtual UIView ContentView { get { return contentView ?? (contentView = Add(new UIView(Bounds))); } }
        public virtual UILabel TextLabel { get { return textLabel ?? (textLabel = (UILabel)AddToContent(new UILabel())); } }
        public virtual UILabel DetailTextLabel { get { return Style == UITableViewCellStyle.Default ? null : detailTextLabel ?? (detailTextLabel = (UILabel)AddToContent(new UILabel())); } }
        public virtual UIImageView ImageView { get { return imageView ?? (imageView = (UIImageView)AddToContent(new UIImageView())); } }
        public virtual UITableViewCellAccessory Accessory { get; set; }
        public virtual UIView AccessoryView { get; set; }
        public virtual UIView BackgroundView { get; set; }
        public virtual UIView SelectedBackgroundView { get; set; }
        public virtual UITableViewCellSelectionStyle SelectionStyle { get; set; } = UITableViewCellSelectionStyle.Default;
        public virtual UIEdgeInsets SeparatorInset { get; set; }
        public virtual bool Selected { get; set; }
        public virtual bool Editing { get; set; }

        public virtual void SetSelected(bool selected, bool animated) { Selected = selected; }
        public virtual void SetEditing(bool editing, bool animated) { Editing = editing; }
        public virtual void PrepareForReuse() { }

        private UIView Add(UIView view) { view.AutoresizingMask = UIViewAutoresizing.FlexibleDimensions; AddSubview(view); return view; }
        private UIView AddToContent(UIView view) { ContentView.AddSubview(view); return view; }
    }

    [Register("UITableViewHeaderFooterView")]
    public class UITableViewHeaderFooterView : UIView
    {
        private UILabel textLabel;
        private UIView contentView;

        public UITableViewHeaderFooterView() { }
        public UITableViewHeaderFooterView(IntPtr handle) : base(handle) { }
        public UITableViewHeaderFooterView(NSString reuseIdentifier) { ReuseIdentifier = reuseIdentifier; }

        public virtual string ReuseIdentifier { get; internal set; }
        public virtual UIView ContentView { get { if (contentView == null) AddSubview(contentView = new UIView(Bounds)); return contentView; } }
        public virtual UILabel TextLabel { get { if (textLabel == null) ContentView.AddSubview(textLabel = new UILabel()); return textLabel; } }
        public virtual void PrepareForReuse() { }
    }

    public class UITableViewRowAction : NSObject
    {
        private UITableViewRowAction(UITableViewRowActionStyle style, string title, Action<UITableViewRowAction, NSIndexPath> handler) { Style = style; Title = title; Handler = handler; }

        public UITableViewRowActionStyle Style { get; private set; }
        public virtual string Title { get; set; }
        public virtual UIColor BackgroundColor { get; set; }
        public virtual UIVisualEffect BackgroundEffect { get; set; }
        internal Action<UITableViewRowAction, NSIndexPath> Handler { get; private set; }

        public static UITableViewRowAction Create(UITableViewRowActionStyle style, string title, Action<UITableViewRowAction, NSIndexPath> handler) { return new UITableViewRowAction(style, title, handler); }
    }
}

// Stand-in for Apple's UIKit bar items and bars (UIBarItem, UIBarButtonItem, UIToolbar, UISearchBar): a tap
// on a bar button item is UIApplication.SendAction(item.Action, item.Target, item, null), which raises Clicked.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    [Register("UIBarItem")]
    public class UIBarItem : NSObject
    {
        public UIBarItem() { }
        public UIBarItem(IntPtr handle) : base(handle) { }

        public virtual string Title { get; set; }
        public virtual UIImage Image { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public virtual nint Tag { get; set; }
    }

    [Register("UIBarButtonItem")]
    public class UIBarButtonItem : UIBarItem
    {
        private sealed class Callback : NSObject
        {
            public EventHandler Handler;

            [Export("InvokeAction:")]
            public void InvokeAction(NSObject sender) { var handler = Handler; if (handler != null) handler(sender, EventArgs.Empty); }
        }

        private readonly Callback callback = new Callback();

        public UIBarButtonItem() { }
        public UIBarButtonItem(IntPtr handle) : base(handle) { }
        /// <summary>
        /// The coder is ignored here, so nothing is decoded from the archive, unlike UIKit, which
        /// restores the item's archived title, image and other properties from it.
        /// </summary>
        public UIBarButtonItem(NSCoder coder) { }
        public UIBarButtonItem(UIBarButtonSystemItem systemItem) { SystemItem = systemItem; }
        public UIBarButtonItem(UIBarButtonSystemItem systemItem, EventHandler handler) : this(systemItem) { Clicked += handler; }
        public UIBarButtonItem(UIBarButtonSystemItem systemItem, NSObject target, Selector action) : this(systemItem) { Target = target; Action = action; }
        public UIBarButtonItem(UIView customView) { CustomView = customView; }
        public UIBarButtonItem(string title, UIBarButtonItemStyle style, EventHandler handler) { Title = title; Style = style; Clicked += handler; }
        public UIBarButtonItem(string title, UIBarButtonItemStyle style, NSObject target, Selector action) { Title = title; Style = style; Target = target; Action = action; }
        public UIBarButtonItem(UIImage image, UIBarButtonItemStyle style, EventHandler handler) { Image = image; Style = style; Clicked += handler; }
        public UIBarButtonItem(UIImage image, UIBarButtonItemStyle style, NSObject target, Selector action) { Image = image; Style = style; Target = target; Action = action; }

        public UIBarButtonSystemItem? SystemItem { get; private set; }
        public virtual UIBarButtonItemStyle Style { get; set; }
        public virtual UIView CustomView { get; set; }
        public virtual UIColor TintColor { get; set; }
        public virtual nfloat Width { get; set; }
        public virtual NSObject Target { get; set; }
        public virtual Selector Action { get; set; }

        /// <summary>
        /// Both setters are empty in this stub, so a background image or title text attributes set
        /// here have no effect and cannot be read back, unlike UIKit, which keeps them per control
        /// state.
        /// </summary>
        public virtual void SetBackgroundImage(UIImage backgroundImage, UIControlState state, UIBarMetrics barMetrics) { }
        public virtual void SetTitleTextAttributes(UITextAttributes attributes, UIControlState state) { }

        public event EventHandler Clicked
        {
            add
            {
                if (value == null) return;
                callback.Handler += value;
                Target = callback;
                Action = new Selector("InvokeAction:");
            }
            remove { callback.Handler -= value; }
        }
    }

    [Register("UIToolbar")]
    public class UIToolbar : UIView
    {
        private UIBarButtonItem[] items = new UIBarButtonItem[0];

        public UIToolbar() { }
        public UIToolbar(CGRect frame) : base(frame) { }
        public UIToolbar(IntPtr handle) : base(handle) { }
        public UIToolbar(NSCoder coder) : base(coder) { }

        public virtual UIBarButtonItem[] Items { get { return items; } set { items = value ?? new UIBarButtonItem[0]; } }
        public virtual UIBarStyle BarStyle { get; set; }
        public virtual UIColor BarTintColor { get; set; }
        public virtual bool Translucent { get; set; } = true;

        /// <summary>
        /// The animated flag is ignored and the items are replaced at once, while UIKit animates
        /// the change when it is true.
        /// </summary>
        public virtual void SetItems(UIBarButtonItem[] items, bool animated) { Items = items; }
        /// <summary>
        /// Empty here: UIKit stores the background image per toolbar position and bar metrics and
        /// draws it, but this stub keeps nothing.
        /// </summary>
        public virtual void SetBackgroundImage(UIImage backgroundImage, UIToolbarPosition position, UIBarMetrics barMetrics) { }
    }

    public class UISearchBarTextChangedEventArgs : EventArgs
    {
        public UISearchBarTextChangedEventArgs(string searchText) { SearchText = searchText; }

        public string SearchText { get; private set; }
    }

    public class UISearchBarButtonIndexEventArgs : EventArgs
    {
        public UISearchBarButtonIndexEventArgs(nint selectedScope) { SelectedScope = selectedScope; }

        public nint SelectedScope { get; private set; }
    }

    // The search bar's cancel button and scope bar are controls inside it: tapping them (their TouchUpInside and
    // ValueChanged) is the user's cancel and scope change.
    [Register("UISearchBar")]
    public class UISearchBar : UIView
    {
        private readonly UIButton cancelButton = new UIButton { Hidden = true };
        private readonly UISegmentedControl scopeBar = new UISegmentedControl { Hidden = true };
        private string[] scopes;

        public UISearchBar() { Build(); }
        public UISearchBar(CGRect frame) : base(frame) { Build(); }
        public UISearchBar(IntPtr handle) : base(handle) { Build(); }
        public UISearchBar(NSCoder coder) : base(coder) { Build(); }

        private void Build()
        {
            cancelButton.SetTitle("Cancel", UIControlState.Normal);
            cancelButton.TouchUpInside += (s, e) =>
            {
                if (Delegate != null) Delegate.CancelButtonClicked(this);
                if (CancelButtonClicked != null) CancelButtonClicked(this, EventArgs.Empty);
            };
            scopeBar.ValueChanged += (s, e) => SelectedScopeButtonIndex = scopeBar.SelectedSegment;
            AddSubview(cancelButton);
            AddSubview(scopeBar);
        }

        public virtual UISearchBarDelegate Delegate { get; set; }
        public virtual string Text { get; set; } = string.Empty;
        public virtual string Placeholder { get; set; }
        public virtual bool ShowsCancelButton { get { return !cancelButton.Hidden; } set { cancelButton.Hidden = !value; } }
        public virtual bool ShowsScopeBar { get { return !scopeBar.Hidden; } set { scopeBar.Hidden = !value; } }
        public virtual UIBarStyle BarStyle { get; set; }
        public virtual UIColor BarTintColor { get; set; }
        public override bool CanBecomeFirstResponder { get { return true; } }
        public override CGSize IntrinsicContentSize { get { return new CGSize(nfloat.NaN, 44); } }
        public override CGSize SizeThatFits(CGSize size) { return new CGSize(size.Width, ShowsScopeBar && scopes != null ? 88 : 44); }

        public virtual string[] ScopeButtonTitles
        {
            get { return scopes; }
            set
            {
                scopes = value;
                scopeBar.RemoveAllSegments();
                if (value != null) foreach (var title in value) scopeBar.InsertSegment(title, scopeBar.NumberOfSegments, false);
                scopeBar.SelectedSegment = SelectedScopeButtonIndex;
            }
        }

        public virtual nint SelectedScopeButtonIndex
        {
            get { return scopeBar.SelectedSegment < 0 ? 0 : scopeBar.SelectedSegment; }
            set
            {
                // Any assignment that changes the index, including one made from code, calls the
                // delegate and raises SelectedScopeButtonIndexChanged here, while UIKit tells the
                // delegate only of changes the user makes on the scope bar.
                var changed = value != SelectedScopeButtonIndex;
                scopeBar.SelectedSegment = value;
                if (!changed) return;
                if (Delegate != null) Delegate.SelectedScopeButtonIndexChanged(this, value);
                if (SelectedScopeButtonIndexChanged != null) SelectedScopeButtonIndexChanged(this, new UISearchBarButtonIndexEventArgs(value));
            }
        }

        public event EventHandler<UISearchBarTextChangedEventArgs> TextChanged;
        public event EventHandler<UISearchBarButtonIndexEventArgs> SelectedScopeButtonIndexChanged;
        public event EventHandler OnEditingStarted;
        public event EventHandler OnEditingStopped;
        public event EventHandler SearchButtonClicked;
        public event EventHandler CancelButtonClicked;

        public override bool BecomeFirstResponder()
        {
            if (IsFirstResponder) return true;
            if (Delegate != null && !Delegate.ShouldBeginEditing(this)) return false;
            base.BecomeFirstResponder();
            UIKeyboard.Show();
            if (Delegate != null) Delegate.OnEditingStarted(this);
            if (OnEditingStarted != null) OnEditingStarted(this, EventArgs.Empty);
            return true;
        }

        public override bool ResignFirstResponder()
        {
            if (!IsFirstResponder) return true;
            if (Delegate != null && !Delegate.ShouldEndEditing(this)) return false;
            base.ResignFirstResponder();
            UIKeyboard.Hide();
            if (Delegate != null) Delegate.OnEditingStopped(this);
            if (OnEditingStopped != null) OnEditingStopped(this, EventArgs.Empty);
            return true;
        }

        public virtual void InsertText(string text)
        {
            if (text == "\n")
            {
                if (Delegate != null) Delegate.SearchButtonClicked(this);
                if (SearchButtonClicked != null) SearchButtonClicked(this, EventArgs.Empty);
                return;
            }
            Text = (Text ?? string.Empty) + text;
            if (Delegate != null) Delegate.TextChanged(this, Text);
            if (TextChanged != null) TextChanged(this, new UISearchBarTextChangedEventArgs(Text));
        }
    }

    [Register("UISearchBarDelegate")]
    public class UISearchBarDelegate : NSObject
    {
        public UISearchBarDelegate() { }
        public UISearchBarDelegate(IntPtr handle) : base(handle) { }

        public virtual bool ShouldBeginEditing(UISearchBar searchBar) { return true; }
        public virtual bool ShouldEndEditing(UISearchBar searchBar) { return true; }
        public virtual void OnEditingStarted(UISearchBar searchBar) { }
        public virtual void OnEditingStopped(UISearchBar searchBar) { }
        public virtual void TextChanged(UISearchBar searchBar, string searchText) { }
        public virtual void SearchButtonClicked(UISearchBar searchBar) { }
        public virtual void CancelButtonClicked(UISearchBar searchBar) { }
        public virtual void SelectedScopeButtonIndexChanged(UISearchBar searchBar, nint selectedScope) { }
    }
}

// Stand-in for Apple's UIKit alert and action sheet (UIAlertView, UIActionSheet): shown, they sit in the key window
// (or the view given) until dismissed; DismissWithClickedButtonIndex is the user's choice and raises Clicked and Dismissed.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public class UIButtonEventArgs : EventArgs
    {
        public UIButtonEventArgs(nint buttonIndex) { ButtonIndex = buttonIndex; }

        public nint ButtonIndex { get; set; }
    }

    public abstract class UIButtonsView : UIView
    {
        private readonly List<string> buttons = new List<string>();

        public virtual string Title { get; set; }
        public virtual nint CancelButtonIndex { get; set; } = -1;
        public virtual nint ButtonCount { get { return buttons.Count; } }
        public virtual bool Visible { get { return Superview != null; } }

        public virtual nint AddButton(string title) { buttons.Add(title); return buttons.Count - 1; }
        public virtual string ButtonTitle(nint index) { return index >= 0 && index < buttons.Count ? buttons[(int)index] : null; }

        public event EventHandler<UIButtonEventArgs> Clicked;
        public event EventHandler<UIButtonEventArgs> Dismissed;

        protected void ShowIn(UIView view)
        {
            var host = view ?? UIApplication.SharedApplication.KeyWindow;
            if (host != null) host.AddSubview(this);
            else Hidden = false;
        }

        public virtual void DismissWithClickedButtonIndex(nint index, bool animated)
        {
            // UIKit sends no click for this call, only the dismiss messages; here Clicked fires
            // for any index of 0 or more, as if the button were tapped.
            if (index >= 0 && Clicked != null) Clicked(this, new UIButtonEventArgs(index));
            RemoveFromSuperview();
            if (Dismissed != null) Dismissed(this, new UIButtonEventArgs(index));
        }
    }

    [Register("UIAlertView")]
    public class UIAlertView : UIButtonsView
    {
        public UIAlertView() { }

        public virtual string Message { get; set; }

        public virtual void Show() { ShowIn(null); }
    }

    [Register("UIActionSheet")]
    public class UIActionSheet : UIButtonsView
    {
        public UIActionSheet() { }
        public UIActionSheet(string title) { Title = title; }

        public virtual nint DestructiveButtonIndex { get; set; } = -1;

        public virtual void ShowInView(UIView view) { ShowIn(view); }
        /// <summary>
        /// The bar button item is ignored and the sheet goes to the key window.
        /// </summary>
        public virtual void ShowFrom(UIBarButtonItem item, bool animated) { ShowIn(null); }
        public virtual void ShowFrom(CGRect rect, UIView inView, bool animated) { ShowIn(inView != null ? inView.Window ?? inView : null); }
    }
}

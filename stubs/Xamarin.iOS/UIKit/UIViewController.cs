// Stand-in for Apple's UIKit view controller (UIViewController): it loads its view on first use and runs
// its appearance lifecycle when shown, pushed, presented or dismissed.
using System;
using Foundation;

namespace UIKit
{
    [Register("UIViewController")]
    public class UIViewController : UIResponder
    {
        private UIView view;

        public UIViewController() { }
        public UIViewController(NSObjectFlag t) : base(t) { }
        public UIViewController(IntPtr handle) : base(handle) { }
        public UIViewController(NSCoder coder) : base(coder) { }
        public UIViewController(string nibName, NSBundle bundle) { NibName = nibName; }

        public string NibName { get; private set; }
        public virtual string Title { get; set; }
        public bool IsViewLoaded { get { return view != null; } }

        public virtual UIView View
        {
            get
            {
                if (view == null)
                {
                    LoadView();
                    if (view == null) view = new UIView();
                    ViewDidLoad();
                }
                return view;
            }
            set { view = value; }
        }

        public virtual void LoadView() { view = new UIView(); }
        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear(bool animated) { }
        public virtual void ViewDidAppear(bool animated) { }
        public virtual void ViewWillDisappear(bool animated) { }
        public virtual void ViewDidDisappear(bool animated) { }
    }
}

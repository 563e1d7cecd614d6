// Stand-in for Apple's UIKit window (UIWindow): the key window holds the root view controller's view.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIWindow")]
    public class UIWindow : UIView
    {
        private UIViewController rootViewController;

        public UIWindow() { }
        public UIWindow(CGRect frame) : base(frame) { }
        public UIWindow(IntPtr handle) : base(handle) { }

        public virtual UIViewController RootViewController
        {
            get { return rootViewController; }
            set
            {
                if (rootViewController != null)
                    rootViewController.View.RemoveFromSuperview();
                rootViewController = value;
                if (value != null)
                    AddSubview(value.View);
            }
        }

        public bool IsKeyWindow { get; private set; }

        public virtual void MakeKeyAndVisible()
        {
            IsKeyWindow = true;
            Hidden = false;
        }
    }
}

// Stand-in for Apple's UIKit window (UIWindow): the key window holds the root view controller's view, and a
// visible window makes its root controller appear.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIWindow")]
    public class UIWindow : UIView
    {
        private UIViewController rootViewController;

        public UIWindow() { Hidden = true; }
        public UIWindow(CGRect frame) : base(frame) { Hidden = true; }
        public UIWindow(IntPtr handle) : base(handle) { Hidden = true; }
        public UIWindow(NSCoder coder) : base(coder) { Hidden = true; }

        public virtual UIViewController RootViewController
        {
            get { return rootViewController; }
            set
            {
                var old = rootViewController;
                if (old == value) return;
                if (old != null)
                {
                    if (!Hidden) old.BeginAppearanceTransition(false, false);
                    old.View.RemoveFromSuperview();
                    if (!Hidden) old.EndAppearanceTransition();
                }
                rootViewController = value;
                if (value != null)
                    Show(value);
            }
        }

        public virtual bool IsKeyWindow { get; private set; }

        /// <summary>
        /// This is the only way to make a window key in this stub, since MakeKeyWindow is private.
        /// UIKit exposes makeKeyWindow publicly.
        /// </summary>
        public virtual void MakeKeyAndVisible()
        {
            MakeKeyWindow();
            var wasHidden = Hidden;
            Hidden = false;
            if (wasHidden && rootViewController != null)
                Show(rootViewController);
        }

        private void MakeKeyWindow()
        {
            var app = UIApplication.SharedApplication;
            foreach (var window in app.Windows)
                window.IsKeyWindow = false;
            app.AddWindow(this);
            IsKeyWindow = true;
        }

        private void Show(UIViewController controller)
        {
            var view = controller.View;
            view.Frame = Bounds;
            if (Hidden)
            {
                AddSubview(view);
                return;
            }
            controller.BeginAppearanceTransition(true, false);
            AddSubview(view);
            controller.EndAppearanceTransition();
        }
    }
}

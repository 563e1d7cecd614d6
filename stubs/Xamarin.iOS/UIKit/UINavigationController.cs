// Stand-in for Apple's UIKit navigation controller (UINavigationController, its delegate, UINavigationBar and
// UINavigationItem): it keeps its stack of controllers, shows the top one's view and runs the appearance
// lifecycle of the controllers that leave and enter the top.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace UIKit
{
    public enum UINavigationControllerOperation : long { None, Push, Pop }

    public interface IUINavigationControllerDelegate
    {
    }

    public class UINavigationControllerDelegate : NSObject, IUINavigationControllerDelegate
    {
        public virtual IUIViewControllerAnimatedTransitioning GetAnimationControllerForOperation(UINavigationController navigationController, UINavigationControllerOperation operation, UIViewController fromViewController, UIViewController toViewController) { return null; }
    }

    [Register("UINavigationController")]
    public class UINavigationController : UIViewController
    {
        private readonly List<UIViewController> stack = new List<UIViewController>();
        private readonly UINavigationBar navigationBar = new UINavigationBar();

        public UINavigationController() { }
        public UINavigationController(IntPtr handle) : base(handle) { }
        public UINavigationController(UIViewController rootViewController) { SetViewControllers(new[] { rootViewController }, false); }

        public virtual UINavigationBar NavigationBar { get { return navigationBar; } }
        public virtual bool ToolbarHidden { get; set; } = true;
        public virtual IUINavigationControllerDelegate Delegate { get; set; }
        public virtual UIViewController TopViewController { get { return stack.LastOrDefault(); } }
        public virtual UIViewController VisibleViewController { get { return PresentedViewController ?? TopViewController; } }

        public virtual UIViewController[] ViewControllers
        {
            get { return stack.ToArray(); }
            set { SetViewControllers(value, false); }
        }

        /// <summary>
        /// The animated argument is ignored and the change is immediate; the same holds for
        /// SetToolbarHidden and the UINavigationItem setters below.
        /// </summary>
        public virtual void SetNavigationBarHidden(bool hidden, bool animated) { NavigationBar.Hidden = hidden; }
        public virtual void SetToolbarHidden(bool hidden, bool animated) { ToolbarHidden = hidden; }

        public virtual void PushViewController(UIViewController viewController, bool animated)
        {
            // Has no check for a controller already in the stack, so the same controller can be
            // pushed twice, while UIKit throws when the same instance is pushed again.
            Show(stack.Concat(new[] { viewController }).ToArray(), UINavigationControllerOperation.Push, animated);
        }

        public virtual UIViewController PopViewController(bool animated)
        {
            if (stack.Count < 2) return null;
            var top = TopViewController;
            Show(stack.Take(stack.Count - 1).ToArray(), UINavigationControllerOperation.Pop, animated);
            return top;
        }

        public virtual void SetViewControllers(UIViewController[] controllers, bool animated)
        {
            var operation = stack.Contains(controllers.Last()) ? UINavigationControllerOperation.Pop : UINavigationControllerOperation.Push;
            Show(controllers, operation, animated);
        }

        public override void LoadView()
        {
            base.LoadView();
            if (TopViewController != null) ShowTopView(TopViewController);
        }

        internal override IEnumerable<UIViewController> AppearingChildren { get { return stack.Skip(stack.Count - 1).ToArray(); } }

        /// <summary>
        /// Replaces the stack; when the top changes while the controller is shown, the old top disappears and
        /// the new one appears through the delegate's animator, if it gives one.
        /// </summary>
        private void Show(UIViewController[] controllers, UINavigationControllerOperation operation, bool animated)
        {
            var from = TopViewController;
            var to = controllers.Last();
            var removed = stack.Except(controllers).ToArray();
            var added = controllers.Except(stack).ToArray();
            foreach (var controller in added) AddChild(controller);
            stack.Clear();
            stack.AddRange(controllers);

            Action done = () =>
            {
                foreach (var controller in removed) { controller.RemoveFromParentViewController(); controller.IsMovingFromParentViewController = false; }
                foreach (var controller in added) { controller.DidMoveToParentViewController(this); controller.IsMovingToParentViewController = false; }
            };

            if (from == to || !IsAppeared)
            {
                if (IsViewLoaded && from != to)
                {
                    if (from != null) from.View.RemoveFromSuperview();
                    ShowTopView(to);
                }
                done();
                return;
            }

            if (removed.Contains(from)) from.IsMovingFromParentViewController = true;
            to.IsMovingToParentViewController = added.Contains(to);
            var transitions = Delegate as UINavigationControllerDelegate;
            var animator = transitions != null ? transitions.GetAnimationControllerForOperation(this, operation, from, to) : null;
            if (from == null)
            {
                to.BeginAppearanceTransition(true, animated);
                ShowTopView(to);
                to.EndAppearanceTransition();
                done();
                return;
            }

            new UIViewControllerTransitionContext(from, to, View, animated, animator, true, true).Run(() =>
            {
                from.View.RemoveFromSuperview();
                ShowTopView(to);
            }, done);
        }

        private void ShowTopView(UIViewController top)
        {
            top.View.Frame = View.Bounds;
            View.AddSubview(top.View);
        }
    }

    /// <summary>
    /// Keeps no stack of navigation items, unlike UIKit, where the bar holds one UINavigationItem
    /// per controller and the navigation controller pushes and pops them in step.
    /// </summary>
    public class UINavigationBar : UIView
    {
        private readonly Dictionary<UIBarMetrics, UIImage> backgroundImages = new Dictionary<UIBarMetrics, UIImage>();

        public virtual bool Translucent { get; set; } = true;
        public virtual UIImage ShadowImage { get; set; }
        public virtual UIColor BarTintColor { get; set; }
        public virtual UIStringAttributes TitleTextAttributes { get; set; }

        public virtual void SetBackgroundImage(UIImage backgroundImage, UIBarMetrics barMetrics) { backgroundImages[barMetrics] = backgroundImage; }
        public virtual UIImage GetBackgroundImage(UIBarMetrics forBarMetrics) { UIImage image; return backgroundImages.TryGetValue(forBarMetrics, out image) ? image : null; }
    }

    public class UINavigationItem : NSObject
    {
        public UINavigationItem() { }
        public UINavigationItem(string title) { Title = title; }

        public virtual string Title { get; set; }
        public virtual UIView TitleView { get; set; }
        public virtual UIBarButtonItem RightBarButtonItem { get; set; }
        public virtual UIBarButtonItem LeftBarButtonItem { get { return LeftBarButtonItems != null ? LeftBarButtonItems.FirstOrDefault() : null; } set { LeftBarButtonItems = value != null ? new[] { value } : null; } }
        public virtual UIBarButtonItem[] LeftBarButtonItems { get; set; }

        public virtual void SetRightBarButtonItem(UIBarButtonItem item, bool animated) { RightBarButtonItem = item; }
        public virtual void SetLeftBarButtonItem(UIBarButtonItem item, bool animated) { LeftBarButtonItem = item; }
        public virtual void SetLeftBarButtonItems(UIBarButtonItem[] items, bool animated) { LeftBarButtonItems = items; }
    }
}

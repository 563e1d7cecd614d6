// Stand-in for Apple's UIKit container controllers UISplitViewController (with its delegate) and
// UITabBarController. The split view shows master and detail; in portrait it hides the master in a popover (its
// button shows it) and tells its delegate, in landscape it shows it again.
using System;
using System.Linq;
using Foundation;

namespace UIKit
{
    public interface IUISplitViewControllerDelegate
    {
    }

    public class UISplitViewControllerDelegate : NSObject, IUISplitViewControllerDelegate
    {
        public virtual void WillHideViewController(UISplitViewController svc, UIViewController aViewController, UIBarButtonItem barButtonItem, UIPopoverController pc) { }
        public virtual void WillShowViewController(UISplitViewController svc, UIViewController aViewController, UIBarButtonItem button) { }
    }

    [Register("UISplitViewController")]
    public class UISplitViewController : UIViewController
    {
        private IUISplitViewControllerDelegate splitDelegate;
        private UIBarButtonItem masterButton;
        private UIPopoverController popover;
        private bool? masterHidden;

        public UISplitViewController() { }
        public UISplitViewController(IntPtr handle) : base(handle) { }
        public UISplitViewController(string nibName, NSBundle bundle) : base(nibName, bundle) { }

        public virtual IUISplitViewControllerDelegate Delegate
        {
            get { return splitDelegate; }
            set { splitDelegate = value; masterHidden = null; if (IsAppeared) ShowMaster(InterfaceOrientation); }
        }

        public virtual UIViewController[] ViewControllers
        {
            get { return ChildViewControllers; }
            set
            {
                foreach (var controller in ChildViewControllers.Except(value))
                {
                    if (controller.IsViewLoaded) controller.View.RemoveFromSuperview();
                    controller.RemoveFromParentViewController();
                }
                foreach (var controller in value)
                {
                    AddChildViewController(controller);
                    if (IsViewLoaded) View.AddSubview(controller.View);
                    controller.DidMoveToParentViewController(this);
                }
                masterHidden = null;
            }
        }

        public override void LoadView()
        {
            base.LoadView();
            foreach (var controller in ChildViewControllers) View.AddSubview(controller.View);
        }

        public override void WillRotate(UIInterfaceOrientation toInterfaceOrientation, double duration)
        {
            base.WillRotate(toInterfaceOrientation, duration);
            ShowMaster(toInterfaceOrientation);
        }

        internal override void WillAppear() { ShowMaster(InterfaceOrientation); }

        /// <summary>
        /// Only the delegate is told and the popover made; the master's view stays in the split
        /// view's view in every orientation, where UIKit takes it off screen in portrait.
        /// </summary>
        private void ShowMaster(UIInterfaceOrientation orientation)
        {
            var handler = Delegate as UISplitViewControllerDelegate;
            var controllers = ChildViewControllers;
            var hide = orientation == UIInterfaceOrientation.Portrait || orientation == UIInterfaceOrientation.PortraitUpsideDown;
            if (handler == null || controllers.Length < 2 || masterHidden == hide) return;
            masterHidden = hide;
            if (masterButton == null)
            {
                // A tap on the master button shows the hidden master in the popover.
                masterButton = new UIBarButtonItem();
                masterButton.Clicked += (sender, e) => { if (masterHidden == true) popover.PresentFromBarButtonItem(masterButton, UIPopoverArrowDirection.Any, true); };
            }
            if (hide)
                handler.WillHideViewController(this, controllers[0], masterButton, popover = new UIPopoverController(controllers[0]));
            else
                handler.WillShowViewController(this, controllers[0], masterButton);
        }
    }

    /// <summary>
    /// Empty here: none of UIKit's tabs, tab bar or tab selection are on this class beyond what
    /// UIViewController gives.
    /// </summary>
    [Register("UITabBarController")]
    public class UITabBarController : UIViewController
    {
    }
}

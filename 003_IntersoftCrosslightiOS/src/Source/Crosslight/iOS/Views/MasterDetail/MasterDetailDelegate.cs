using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Records whether the split view shows its master and the button that brings the master back.
    /// </summary>
    internal class MasterDetailDelegate : UISplitViewControllerDelegate
    {
        public bool Shown { get; private set; }

        public UIViewController MasterViewController { get; private set; }

        public UIBarButtonItem DisplayModeButtonItem { get; private set; }

        public UIPopoverController PopoverController { get; private set; }

        public override void WillHideViewController(UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem, UIPopoverController popoverController)
        {
            Shown = false;
            MasterViewController = viewController;
            DisplayModeButtonItem = barButtonItem;
            PopoverController = popoverController;
        }

        public override void WillShowViewController(UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem)
        {
            Shown = true;
            MasterViewController = viewController;
            DisplayModeButtonItem = null;
            PopoverController = null;
        }
    }
}

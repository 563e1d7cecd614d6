using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The split view delegate of the master-detail screen: on top of the split view's own handling (the master
    /// button and popover handed to the detail), records whether the split view shows its master and the button
    /// that brings the master back.
    /// </summary>
    internal class MasterDetailDelegate : SplitViewControllerDelegate
    {
        public bool Shown { get; private set; }

        public UIViewController MasterViewController { get; private set; }

        public UIBarButtonItem DisplayModeButtonItem { get; private set; }

        public override void WillHideViewController(UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem, UIPopoverController popoverController)
        {
            base.WillHideViewController(splitViewController, viewController, barButtonItem, popoverController);
            Shown = false;
            MasterViewController = viewController;
            DisplayModeButtonItem = barButtonItem;
        }

        public override void WillShowViewController(UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem)
        {
            base.WillShowViewController(splitViewController, viewController, barButtonItem);
            Shown = true;
            MasterViewController = viewController;
            DisplayModeButtonItem = null;
        }
    }
}

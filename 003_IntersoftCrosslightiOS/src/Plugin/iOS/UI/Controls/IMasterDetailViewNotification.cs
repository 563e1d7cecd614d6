/*
 * Callbacks for when the master view is about to hide or show; only the hide callback also
 * receives a popover controller.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IMasterDetailViewNotification
    {
        void WillHideMasterViewController(UIBarButtonItem barButtonItem, UIPopoverController popoverController);
        void WillShowMasterViewController(UIBarButtonItem barButtonItem);
    }
}

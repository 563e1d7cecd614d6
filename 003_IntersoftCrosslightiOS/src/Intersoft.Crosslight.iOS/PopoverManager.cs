/*
 * Keeps a static list of popover controllers so that each can be found by its content and torn
 * down once it is dismissed. Register adds a popover and hooks its DidDismiss event. Dismissal
 * calls Unregister, which removes the popover and disposes its content. It then unhooks the
 * handler, clears the popover's "Initiator" value in ManagedPropertyBag and disposes the popover
 * itself. GetPopover searches only the popovers that are currently visible.
 */
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public static class PopoverManager
    {
        private static readonly List<UIPopoverController> popovers;

        static PopoverManager()
        {
            PopoverManager.popovers = new List<UIPopoverController>();
        }

        public static void Register(UIPopoverController popover)
        {
            // The duplicate check stops the handler being attached twice to the same popover.
            if (PopoverManager.popovers.Contains(popover))
                return;

            PopoverManager.popovers.Add(popover);

            popover.DidDismiss += HandleDidDismiss;
        }

        public static void Unregister(UIPopoverController popover)
        {
            if (PopoverManager.popovers.Contains(popover))
            {
                bool success = PopoverManager.popovers.Remove(popover);

                UIViewController viewController = popover.ContentViewController;

                if (viewController != null)
                {
                    UIViewController viewControllerToDispose = null;

                    // For a navigation controller, only its first view controller is disposed, not
                    // the navigation controller itself.
                    if (popover.ContentViewController is UINavigationController)
                        viewControllerToDispose = ((UINavigationController)popover.ContentViewController).ViewControllers[0];
                    else
                        viewControllerToDispose = popover.ContentViewController;

                    if (viewControllerToDispose != null)
                        viewControllerToDispose.Dispose();
                }

                // Unhooking the handler stops any later dismissal of this popover from reaching
                // Unregister.
                popover.DidDismiss -= HandleDidDismiss;

                ManagedPropertyBag.ClearValue(ManagedPropertyBag.GetCode(popover), "Initiator");

                popover.Dispose();
            }
        }

        private static void HandleDidDismiss(object sender, System.EventArgs e)
        {
            PopoverManager.Unregister(sender as UIPopoverController);
        }

        public static UIPopoverController GetPopover(UIViewController viewController)
        {
            // Returns the first visible popover whose content is the given controller or has it as
            // a direct child, or null when none match.
            return PopoverManager.popovers.FirstOrDefault(o =>
                {
                    if (!o.PopoverVisible)
                        return false;

                    if (o.ContentViewController != null)
                    {
                        if (o.ContentViewController == viewController)
                            return true;
                        else if (o.ContentViewController.ChildViewControllers.Contains(viewController))
                            return true;
                    }

                    return false;
                });
        }
    }
}

/*
 * Passes a split view's hide and show events for its master pane on to the detail controller, when
 * the split view is an IMasterDetailViewController and its detail implements
 * IMasterDetailViewNotification. The delegate also records the bar button item and popover that
 * the split view hands over. Only the first bar button item and the first popover are kept.
 * IsPopoverControllerHidden turns false on a hide and true on a show.
 */
using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
	internal class SplitViewControllerDelegate : UISplitViewControllerDelegate
	{
		internal UIBarButtonItem BarButtonItem { get; private set; }
		internal UIPopoverController PopoverController { get; private set; }
		internal bool IsPopoverControllerHidden { get; private set; }

		public override void WillHideViewController (UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem, UIPopoverController popoverController)
		{
			IMasterDetailViewController masterDetailViewController = splitViewController as IMasterDetailViewController;

			if (masterDetailViewController != null)
			{
				IMasterDetailViewNotification notification = masterDetailViewController.DetailViewController as IMasterDetailViewNotification;

				if (notification != null)
					notification.WillHideMasterViewController(barButtonItem, popoverController);
			}

			InitializeBarButtonItem(masterDetailViewController, barButtonItem);
			InitializePopoverController(popoverController);

			// Hiding the master turns it into a popover, so the flag goes false here;
			// WillShowViewController sets it back to true.
			IsPopoverControllerHidden = false;

			// Gives the popover's navigation controller a reference to the split view controller
			// under SplitViewControllerProperty.
			if (PopoverController.ContentViewController is UINavigationController)
				((UINavigationController)PopoverController.ContentViewController).SetPropertyValue(UIProperties.SplitViewControllerProperty, masterDetailViewController);
		}

		public override void WillShowViewController (UISplitViewController splitViewController, UIViewController viewController, UIBarButtonItem barButtonItem)
		{
			IMasterDetailViewController masterDetailViewController = splitViewController as IMasterDetailViewController;

			if (masterDetailViewController != null)
			{
				IMasterDetailViewNotification notification = masterDetailViewController.DetailViewController as IMasterDetailViewNotification;

				if (notification != null)
					notification.WillShowMasterViewController(barButtonItem);
			}

			InitializeBarButtonItem(masterDetailViewController, barButtonItem);

			IsPopoverControllerHidden = true;
		}

		private void InitializePopoverController(UIPopoverController popoverController)
		{
			// A later call with another popover leaves the stored one and its dismissal handler
			// unchanged.
			if (PopoverController == null)
			{
				// Refuses dismissal while the visible table controller is in editing mode. The
				// handler reads the captured popoverController parameter, not the argument o.
				popoverController.ShouldDismiss = delegate(UIPopoverController o)
				{
					UINavigationController navigationController = popoverController.ContentViewController as UINavigationController;
					UITableViewController viewController = navigationController.VisibleViewController as UITableViewController;

					if (viewController != null && viewController.Editing)
						return false;

					return true;
				};

				PopoverController = popoverController;
			}
		}

		private void InitializeBarButtonItem(IMasterDetailViewController masterDetailViewController, UIBarButtonItem barButtonItem)
		{
			// The binding is made only once, for the first item received, so later hide or show
			// calls add no duplicate bindings.
			if (BarButtonItem == null)
			{
				if (!String.IsNullOrEmpty(masterDetailViewController.MasterButtonDisplayMemberPath))
				{
					// Binds the button's text to the member at MasterButtonDisplayMemberPath on
					// the master controller's view model. Registering the binding with the master
					// controller ties it to that controller's context.
					BindingContext context = barButtonItem.SetBinding(BindableProperties.TextProperty, new BindingDescription(masterDetailViewController.MasterButtonDisplayMemberPath, ((ISupportViewModel)masterDetailViewController.MasterViewController).ViewModel));
					BindingManager.Register((IViewContext)masterDetailViewController.MasterViewController, context);
				}

				BarButtonItem = barButtonItem;
			}
		}
	}
}

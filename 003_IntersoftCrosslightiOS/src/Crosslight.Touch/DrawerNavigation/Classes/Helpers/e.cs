/*
 * Decides when the drawer's pan may run. ShouldBegin requires a mostly horizontal drag, no focused
 * text field, and a visible controller that is not still moving onto its parent. When configured,
 * it also requires the center root screen. ShouldReceiveTouch withholds slider and volume-view
 * touches. ShouldRecognizeSimultaneously returns false in every case and works only by setting the
 * pan's State to Cancelled.
 */
using System;
using CoreGraphics;
using Foundation;
using MediaPlayer;
using UIKit;
namespace Intersoft.Crosslight.iOS
{
	internal class DrawerPanGestureRecognizerDelegate : UIGestureRecognizerDelegate
	{
		public override bool ShouldBegin(UIGestureRecognizer recognizer)
		{
			DrawerPanGestureRecognizer panRecognizer = recognizer as DrawerPanGestureRecognizer;
			if ((panRecognizer != null)) {
				IDrawerNavigationController drawerController = UIViewExtensions.GetViewController(panRecognizer.View) as IDrawerNavigationController;
				CGPoint velocity = panRecognizer.VelocityInView(recognizer.View);
				UIView firstResponder = UIViewExtensions.GetFirstResponder(panRecognizer.View);
				UIViewController rootViewController = drawerController.CenterViewController.ViewControllers[0];
				if ((firstResponder != null) && (firstResponder is UITextField)) {
					return false;
				}
				
				if (drawerController.VisibleViewController.IsMovingToParentViewController) {
					return false;
				}
				
				// Example: with this setting on and a detail screen pushed over the root, the
				// visible controller differs from ViewControllers[0], so the pan is refused.
				if (drawerController.DrawerSettings.DisablePanGestureInChildViewController) {
					if (drawerController.VisibleViewController != rootViewController) {
						return false;
					}
				}
				
				// Only a mostly horizontal drag starts the pan: velocity (300, -100) gives 300 >
				// 100 and begins, while (50, 200) does not; zero velocity fails too, since the
				// test is strict.
				return Math.Abs(velocity.X) > Math.Abs(velocity.Y);
			}
			
			return false;
		}

		/// <summary>
		/// Returning false hides the touch from the drawer pan, so sliders and the volume view keep
		/// their own drags.
		/// </summary>
		public override bool ShouldReceiveTouch(UIGestureRecognizer recognizer, global::UIKit.UITouch touch)
		{
			UISlider slider = touch.View as UISlider;
			if (((slider != null) || (touch.View is MPVolumeView))) {
				return false;
			}
			
			return true;
		}

		public override bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer)
		{
			DrawerPanGestureRecognizer panRecognizer = gestureRecognizer as DrawerPanGestureRecognizer;
			if ((panRecognizer != null)) {
				IDrawerNavigationController drawerController = UIViewExtensions.GetViewController(panRecognizer.View) as IDrawerNavigationController;
				if ((drawerController != null)) {
					// An edge-pan recognizer that has not failed cancels the drawer pan; one that
					// has failed leaves it alone.
					if (otherGestureRecognizer is UIScreenEdgePanGestureRecognizer) {
						UIScreenEdgePanGestureRecognizer edgeRecognizer = otherGestureRecognizer as UIScreenEdgePanGestureRecognizer;
						if ((edgeRecognizer.State != UIGestureRecognizerState.Failed)) {
							gestureRecognizer.State = UIGestureRecognizerState.Cancelled;
						}
						
					} else if ((drawerController.DrawerSettings.DisablePanGestureInChildViewController && IsInChildViewController(drawerController.CenterViewController))) {
						gestureRecognizer.State = UIGestureRecognizerState.Cancelled;
					}
					
					UITableView tableView = otherGestureRecognizer.View as UITableView;
					if ((tableView != null)) {
						if (otherGestureRecognizer is UIPanGestureRecognizer) {
							ITableViewController tableViewController = UIViewExtensions.GetViewController(tableView) as ITableViewController;
							UIPanGestureRecognizer otherPanRecognizer = otherGestureRecognizer as UIPanGestureRecognizer;
							// Cancels when the table is editing, or when its controller allows
							// editing and the table's pan moves left (negative X); the && terms
							// bind before the ||.
							if (((tableViewController != null) && otherPanRecognizer.VelocityInView(otherPanRecognizer.View).X < 0 && tableViewController.EditingOptions.HasFlag(EditingOptions.AllowEditing) || tableView.Editing)) {
								gestureRecognizer.State = UIGestureRecognizerState.Cancelled;
							}
							
						}
						
					}
					
					if ((gestureRecognizer.State != UIGestureRecognizerState.Cancelled)) {
						if (((drawerController != null) && !drawerController.ShouldBeginPanGesture(gestureRecognizer, otherGestureRecognizer))) {
							gestureRecognizer.State = UIGestureRecognizerState.Cancelled;
						}
						
					}
					
				}
				
			}
			
			return false;
		}

		/// <summary>
		/// True only for a navigation controller showing something other than its first controller;
		/// any other controller type gives false.
		/// </summary>
		private bool IsInChildViewController(UIViewController controller)
		{
			UINavigationController navigationController = controller as UINavigationController;
			if ((navigationController != null)) {
				return navigationController.VisibleViewController != navigationController.ViewControllers[0];
			}
			
			return false;
		}
	}
}

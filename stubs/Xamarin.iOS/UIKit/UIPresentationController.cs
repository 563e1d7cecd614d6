// Stand-in for Apple's UIKit presentation controllers (UIPresentationController, UIPopoverController) and the
// modal presentation enums.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public enum UIModalPresentationStyle : long { FullScreen = 0, PageSheet, FormSheet, CurrentContext, Custom, OverFullScreen, OverCurrentContext, Popover, None = -1 }

    public enum UIModalTransitionStyle : long { CoverVertical = 0, FlipHorizontal, CrossDissolve, PartialCurl }

    [Flags]
    public enum UIPopoverArrowDirection : ulong { Up = 1, Down = 2, Left = 4, Right = 8, Any = 15, Unknown = ulong.MaxValue }

    public class UIPresentationController : NSObject, IUIContentContainer
    {
        public UIPresentationController(UIViewController presentedViewController, UIViewController presentingViewController)
        {
            PresentedViewController = presentedViewController;
            PresentingViewController = presentingViewController;
        }

        public UIViewController PresentedViewController { get; private set; }
        public UIViewController PresentingViewController { get; private set; }
        public UIView ContainerView { get; internal set; }
        public virtual UIView PresentedView { get { return PresentedViewController.View; } }
        public virtual UIModalPresentationStyle PresentationStyle { get { return PresentedViewController.ModalPresentationStyle; } }
        public virtual bool ShouldPresentInFullscreen { get { return true; } }
        public virtual bool ShouldRemovePresentersView { get { return PresentationStyle == UIModalPresentationStyle.FullScreen || PresentationStyle == UIModalPresentationStyle.CurrentContext; } }
        public virtual CGRect FrameOfPresentedViewInContainerView { get { return ContainerView.Bounds; } }
        public virtual CGSize PreferredContentSize { get { return PresentedViewController.PreferredContentSize; } }

        public virtual UIModalPresentationStyle AdaptivePresentationStyle() { return PresentationStyle; }
        public virtual CGSize GetSizeForChildContentContainer(IUIContentContainer contentContainer, CGSize parentContainerSize) { return parentContainerSize; }
        public virtual void PresentationTransitionWillBegin() { }
        public virtual void DismissalTransitionWillBegin() { }
        public virtual void DismissalTransitionDidEnd(bool completed) { }
        public virtual void ContainerViewWillLayoutSubviews() { }
    }

    public delegate bool UIPopoverControllerCondition(UIPopoverController popoverController);

    /// <summary>
    /// A popover holding a content controller: presenting puts its view in a popover view on the anchor's window
    /// and runs its appearance; Dismiss, as when the code closes it, hides it without asking ShouldDismiss.
    /// </summary>
    public class UIPopoverController : NSObject
    {
        private readonly UIView popoverView = new UIPopoverView();

        public UIPopoverController(UIViewController viewController) { ContentViewController = viewController; }

        public UIViewController ContentViewController { get; set; }
        public bool PopoverVisible { get; private set; }
        public CGSize PopoverContentSize { get; set; }
        public UIPopoverControllerCondition ShouldDismiss { get; set; }
        public event EventHandler DidDismiss;

        public void SetPopoverContentSize(CGSize size, bool animated) { PopoverContentSize = size; }
        /// <summary>
        /// The item and arrow directions are ignored: the popover goes straight onto the key window
        /// at the content's own frame, where UIKit anchors it to the item with an arrow; animated
        /// only reaches the appearance calls.
        /// </summary>
        public void PresentFromBarButtonItem(UIBarButtonItem item, UIPopoverArrowDirection arrowDirections, bool animated) { Present(UIApplication.SharedApplication.KeyWindow, animated); }
        /// <summary>
        /// As with a bar button item, the rect and arrow directions are ignored and only the view's
        /// window is used, where UIKit points the popover at the rect.
        /// </summary>
        public void PresentFromRect(CGRect rect, UIView view, UIPopoverArrowDirection arrowDirections, bool animated) { Present(view.Window, animated); }

        public void Dismiss(bool animated)
        {
            if (!PopoverVisible) return;
            PopoverVisible = false;
            ContentViewController.BeginAppearanceTransition(false, animated);
            popoverView.RemoveFromSuperview();
            ContentViewController.View.RemoveFromSuperview();
            ContentViewController.EndAppearanceTransition();
        }

        /// <summary>
        /// Closes the popover as a tap outside it does: asks ShouldDismiss, then raises DidDismiss.
        /// </summary>
        public void DismissByUser()
        {
            if (!PopoverVisible || (ShouldDismiss != null && !ShouldDismiss(this))) return;
            Dismiss(false);
            if (DidDismiss != null) DidDismiss(this, EventArgs.Empty);
        }

        private void Present(UIWindow window, bool animated)
        {
            if (PopoverVisible) return;
            PopoverVisible = true;
            var view = ContentViewController.View;
            if (!PopoverContentSize.IsEmpty) view.Frame = new CGRect(CGPoint.Empty, PopoverContentSize);
            popoverView.Frame = view.Frame;
            ContentViewController.BeginAppearanceTransition(true, animated);
            popoverView.AddSubview(view);
            if (window != null) window.AddSubview(popoverView);
            ContentViewController.EndAppearanceTransition();
        }

        private sealed class UIPopoverView : UIView
        {
        }
    }
}

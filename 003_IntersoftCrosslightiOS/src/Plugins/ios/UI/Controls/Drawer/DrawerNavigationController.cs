/*
 * Declares a drawer navigation container with left and right side controllers, a center navigation
 * controller that hosts the content, and the currently visible controller. Callers replace the
 * sides or the content, open a given side or close the drawer, each optionally animated. The
 * implementer decides whether a pan gesture may begin alongside another recognizer.
 */
using CoreAnimation;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IDrawerNavigationController : IContainerViewController, IViewContext, ISupportViewModel
    {
        DrawerSettings DrawerSettings { get; }

        UIViewController VisibleViewController { get; }
        UIViewController LeftViewController { get; }
        UIViewController RightViewController { get; }
        UINavigationController CenterViewController { get; }

        void SetLeftViewController(UIViewController viewController, bool animated);
        void SetRightViewController(UIViewController viewController, bool animated);
        void SetContentViewController(object source, UIViewController viewController, bool animated);
        void SetContentViewController(UIViewController viewController, bool animated);
        bool ShouldBeginPanGesture(UIGestureRecognizer panGestureRecognizer, UIGestureRecognizer otherRecognizer);
        void Open(DrawerSide side, bool animated);
        void Close(bool animated);
    }
}

/*
 * Gives a navigation controller custom push and pop animations by returning a
 * ViewTransitionController built around one fixed transition for every operation, with its
 * TransitionKind set to Push.
 */
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    internal class NavigationContentPresentationControllerDelegate : UINavigationControllerDelegate
    {
        private readonly IViewTransition transition;
	    
        public NavigationContentPresentationControllerDelegate(IViewTransition transition)
        {
            this.transition = transition;
        }

        public override IUIViewControllerAnimatedTransitioning GetAnimationControllerForOperation(UINavigationController navigationController, UINavigationControllerOperation operation, UIViewController fromViewController, UIViewController toViewController)
        {
            // A push is treated as presenting and every other operation, such as a pop, as
            // dismissing; TransitionKind is Push in both cases.
            return new ViewTransitionController(this.transition, operation == UINavigationControllerOperation.Push) {
                 TransitionKind = TransitionKind.Push
             };
        }
    }
}

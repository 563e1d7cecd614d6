/*
 * A modal transition that, after the base setup, hides the navigation bar when the presented
 * controller is a UINavigationController. This happens only while presenting; dismissal leaves the
 * bar alone.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class DialogTransitionController : ModalTransitionController
    {
        public DialogTransitionController(IContentPresenter contentPresenter, bool isPresenting)
            : base(contentPresenter, isPresenting)
        {
        }

        protected override void ConfigureTransition(IUIViewControllerContextTransitioning transition, TransitionContext context)
        {
            base.ConfigureTransition(transition, context);

            var viewController = transition.GetViewControllerForKey(UITransitionContext.ToViewControllerKey);

            if (IsPresenting && viewController is UINavigationController)
                (viewController as UINavigationController).NavigationBar.Hidden = true;
        }
    }
}

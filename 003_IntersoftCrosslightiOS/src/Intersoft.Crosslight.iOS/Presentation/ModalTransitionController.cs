/*
 * Animates a view controller presented through an IContentPresenter, using that presenter's
 * settings for the transition and its length. Presenting uses EntryTransition and adds the target
 * view; dismissing uses ExitTransition and removes it from its superview. ConfigureTransition
 * gives the base context the view to animate, found by tag in the transition's container view, and
 * the presenter. When the presenter has content blur enabled, it clears the background of the
 * presented content so the blur behind it shows through.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class ModalTransitionController : ViewTransitionController
    {
        public ModalTransitionController(IContentPresenter contentPresenter, bool isPresenting)
        {
            ContentPresenter = contentPresenter;
            IsPresenting = isPresenting;
        }

        public IContentPresenter ContentPresenter { get; private set; }

        public override IViewTransition Transition
        {
            get
            {
                // Settings is read on every access, so a change to the presenter's transitions
                // takes effect on the next animation.
                return IsPresenting
                    ? ContentPresenter.Settings.EntryTransition
                    : ContentPresenter.Settings.ExitTransition;
            }
        }

        protected override bool ShouldAddTargetView
        {
            get
            {
                return IsPresenting;
            }
        }

        protected override bool ShouldRemoveFromSuperView
        {
            get
            {
                return !IsPresenting;
            }
        }

        protected override UIView GetTargetView(IUIViewControllerContextTransitioning transitionContext)
        {
            // If no view in the container has this tag, the result is null and that null becomes
            // the animating view.
            return transitionContext.ContainerView.ViewWithTag(101);
        }

        protected override void ConfigureTransition(IUIViewControllerContextTransitioning transition, TransitionContext context)
        {
            base.ConfigureTransition(transition, context);

            context.AnimatingView = GetTargetView(transition);
            context.Presenter = ContentPresenter;

            // Only applies when presenting with a presenter whose settings enable content blur;
            // dismissal keeps the background as it is.
            if (context.Presenter != null && context.IsPresenting && context.Presenter.Settings.ContentBlurEnabled)
            {
                var viewController = transition.GetViewControllerForKey(UITransitionContext.ToViewControllerKey);
                UIView view = viewController.View;

                // For a navigation controller, the top controller's view is cleared instead of the
                // navigation controller's own view.
                if (viewController is UINavigationController)
                    view = (viewController as UINavigationController).TopViewController.View;

                view.BackgroundColor = UIColor.Clear;
            }
        }

        public override double TransitionDuration(IUIViewControllerContextTransitioning transitionContext)
        {
            // The duration comes from the presenter settings, e.g. 0.3 s for overlay defaults or
            // 0.5 s for dialogs.
            return ContentPresenter.Settings.TransitionDuration;
        }
    }
}

/*
 * Drives a UIKit view controller transition. It builds a TransitionContext, places the destination
 * view in a target view, runs the IViewTransition, removes the source view and completes.
 * Subclasses adjust this through ShouldAddTargetView, ShouldRemoveFromSuperView, GetTargetView and
 * ConfigureTransition.
 */
using CoreGraphics;
using Intersoft.Crosslight;
using System;
using UIKit;

namespace Intersoft.Crosslight.iOS {
    public class ViewTransitionController : UIViewControllerAnimatedTransitioning {
        private IViewTransition viewTransition;

        internal ViewTransitionController() { }

        public ViewTransitionController(IViewTransition transition, bool isPresenting) {
            this.Transition = transition;
            this.IsPresenting = isPresenting;
        }

        public TransitionKind TransitionKind { get; set; }

        public virtual IViewTransition Transition {
            get {
                return viewTransition;
            }
            private set {
                viewTransition = value;
            }
        }

        public bool IsPresenting { get; protected set; } = false;

        protected virtual bool ShouldAddTargetView {
            get {
                return true;
            }
        }

        protected virtual bool ShouldRemoveFromSuperView {
            get {
                return true;
            }
        }

        /// <summary>
        /// UIKit returns from this async void call at the first await. CompleteTransition runs only
        /// after the animation finishes, and it always reports success.
        /// </summary>
        public override async void AnimateTransition(IUIViewControllerContextTransitioning transitionContext) {
            UIView sourceView = transitionContext.GetViewControllerForKey(UITransitionContext.FromViewControllerKey).View;
            UIView animatingView = transitionContext.GetViewControllerForKey(UITransitionContext.ToViewControllerKey).View;
            TransitionContext context = new TransitionContext();
            UIView targetView = GetTargetView(transitionContext);

            context.AnimatingView = animatingView;

            context.IsPresenting = IsPresenting;
            context.TransitionKind = TransitionKind;
            context.Transition = transitionContext;

            // The hook runs before the destination view is added, so subclasses can adjust the
            // context first.
            ConfigureTransition(transitionContext, context);

            // The target view is unhidden before it receives the destination view.
            if (ShouldAddTargetView) {
                targetView.Hidden = false;
                targetView.AddSubview(animatingView);
            }

            if (Transition != null) {
                await Transition.AnimateTransitionAsync(context);
            }
            else {
                // Without a transition, an empty animation still waits TransitionDuration before
                // completing.
                await UIView.AnimateNotifyAsync(TransitionDuration(transitionContext), 0f, UIViewAnimationOptions.CurveEaseOut, () => { });
            }

            // The source view is removed only after the animation has finished.
            if (ShouldRemoveFromSuperView) {
                sourceView.RemoveFromSuperview();
            }

            transitionContext.CompleteTransition(true);
        }

        protected virtual UIView GetTargetView(IUIViewControllerContextTransitioning transitionContext) {
            return transitionContext.ContainerView;
        }

        protected virtual void ConfigureTransition(IUIViewControllerContextTransitioning transition, TransitionContext context) {
        }

        /// <summary>
        /// The fixed 0.3 seconds sets the wait of the fallback animation above.
        /// </summary>
        public override double TransitionDuration(IUIViewControllerContextTransitioning transitionContext) {
            return 0.3;
        }
    }
}

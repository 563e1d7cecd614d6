// Stand-in for Apple's UIKit view controller transitions (animated transitioning, transitioning delegate,
// transition context and coordinator). A transition runs without animation: the animator, when there is one,
// moves the views and completes it; the appearance calls of both controllers run around it.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    /// <summary>
    /// Transitions finish at once. AnimateAlongsideTransition runs its animate block immediately,
    /// InitiallyInteractive and IsCancelled are always false, and
    /// NotifyWhenInteractionEndsUsingBlock drops its handler. UIKit animates over the duration and
    /// can report interactive or cancelled transitions.
    /// </summary>
    public interface IUIContentContainer
    {
        CGSize PreferredContentSize { get; }
        CGSize GetSizeForChildContentContainer(IUIContentContainer contentContainer, CGSize parentContainerSize);
    }

    public static class UITransitionContext
    {
        public static readonly NSString FromViewControllerKey = new NSString("UITransitionContextFromViewControllerKey");
        public static readonly NSString ToViewControllerKey = new NSString("UITransitionContextToViewControllerKey");
    }

    public interface IUIViewControllerContextTransitioning
    {
        UIView ContainerView { get; }
        UIViewController GetViewControllerForKey(NSString uiTransitionKey);
        CGRect GetFinalFrameForViewController(UIViewController vc);
        void CompleteTransition(bool didComplete);
    }

    public interface IUIViewControllerTransitionCoordinatorContext
    {
        bool IsAnimated { get; }
        bool InitiallyInteractive { get; }
        bool IsCancelled { get; }
    }

    public interface IUIViewControllerTransitionCoordinator : IUIViewControllerTransitionCoordinatorContext
    {
        bool AnimateAlongsideTransition(Action<IUIViewControllerTransitionCoordinatorContext> animate, Action<IUIViewControllerTransitionCoordinatorContext> completion);
        void NotifyWhenInteractionEndsUsingBlock(Action<IUIViewControllerTransitionCoordinatorContext> handler);
    }

    public interface IUIViewControllerAnimatedTransitioning
    {
        double TransitionDuration(IUIViewControllerContextTransitioning transitionContext);
        void AnimateTransition(IUIViewControllerContextTransitioning transitionContext);
    }

    public abstract class UIViewControllerAnimatedTransitioning : NSObject, IUIViewControllerAnimatedTransitioning
    {
        public abstract double TransitionDuration(IUIViewControllerContextTransitioning transitionContext);
        public abstract void AnimateTransition(IUIViewControllerContextTransitioning transitionContext);
    }

    public interface IUIViewControllerTransitioningDelegate
    {
    }

    public class UIViewControllerTransitioningDelegate : NSObject, IUIViewControllerTransitioningDelegate
    {
        public virtual IUIViewControllerAnimatedTransitioning GetAnimationControllerForPresentedController(UIViewController presented, UIViewController presenting, UIViewController source) { return null; }
        public virtual IUIViewControllerAnimatedTransitioning GetAnimationControllerForDismissedController(UIViewController dismissed) { return null; }
        public virtual UIPresentationController GetPresentationControllerForPresentedViewController(UIViewController presentedViewController, UIViewController presentingViewController, UIViewController sourceViewController) { return null; }
    }

    /// <summary>
    /// One transition between two controllers: the context handed to the animator and the coordinator the
    /// controllers return from GetTransitionCoordinator while it runs.
    /// </summary>
    internal sealed class UIViewControllerTransitionContext : NSObject, IUIViewControllerContextTransitioning, IUIViewControllerTransitionCoordinator
    {
        private readonly List<Action<IUIViewControllerTransitionCoordinatorContext>> completions = new List<Action<IUIViewControllerTransitionCoordinatorContext>>();
        private readonly UIViewController from, to;
        private readonly IUIViewControllerAnimatedTransitioning animator;
        private readonly bool fromDisappears, toAppears;
        private Action moveViews, done;
        private bool completed;

        public UIViewControllerTransitionContext(UIViewController from, UIViewController to, UIView containerView, bool animated, IUIViewControllerAnimatedTransitioning animator, bool fromDisappears, bool toAppears)
        {
            this.from = from;
            this.to = to;
            this.animator = animator;
            this.fromDisappears = fromDisappears;
            this.toAppears = toAppears;
            ContainerView = containerView;
            IsAnimated = animated;
        }

        public UIView ContainerView { get; private set; }
        public bool IsAnimated { get; private set; }
        public bool InitiallyInteractive { get { return false; } }
        public bool IsCancelled { get { return false; } }

        /// <summary>
        /// Any key other than FromViewControllerKey gives the destination controller, whereas UIKit
        /// gives null for a key it does not know.
        /// </summary>
        public UIViewController GetViewControllerForKey(NSString uiTransitionKey) { return uiTransitionKey == UITransitionContext.FromViewControllerKey ? from : to; }
        public CGRect GetFinalFrameForViewController(UIViewController vc) { return vc == to ? ContainerView.Bounds : CGRect.Empty; }

        public bool AnimateAlongsideTransition(Action<IUIViewControllerTransitionCoordinatorContext> animate, Action<IUIViewControllerTransitionCoordinatorContext> completion)
        {
            if (animate != null) animate(this);
            if (completion != null) completions.Add(completion);
            return true;
        }

        public void NotifyWhenInteractionEndsUsingBlock(Action<IUIViewControllerTransitionCoordinatorContext> handler) { }

        /// <summary>
        /// Runs the transition: moveViews places the views when no animator does, done runs once it completes.
        /// </summary>
        public void Run(Action moveViews, Action done)
        {
            this.moveViews = moveViews;
            this.done = done;
            from.transitionCoordinator = to.transitionCoordinator = this;
            if (fromDisappears) from.BeginAppearanceTransition(false, IsAnimated);
            if (toAppears) to.BeginAppearanceTransition(true, IsAnimated);
            if (animator != null)
                animator.AnimateTransition(this);
            else
                CompleteTransition(true);
        }

        /// <summary>
        /// didComplete is ignored, so the transition always finishes and the views are moved. In
        /// UIKit, passing false cancels and leaves the source controller in place.
        /// </summary>
        public void CompleteTransition(bool didComplete)
        {
            if (completed) return;
            completed = true;
            if (animator == null && moveViews != null) moveViews();
            from.transitionCoordinator = to.transitionCoordinator = null;
            if (fromDisappears) from.EndAppearanceTransition();
            if (toAppears) to.EndAppearanceTransition();
            foreach (var completion in completions) completion(this);
            if (done != null) done();
        }
    }
}

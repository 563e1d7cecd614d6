/*
 * Carries one transition's state to an IViewTransition. ViewTransitionController fills Transition,
 * IsPresenting, AnimatingView and TransitionKind. The derived properties query the UIKit context
 * on each read.
 */
using CoreGraphics;
using Intersoft.Crosslight;
using UIKit;

namespace Intersoft.Crosslight.iOS {
    public class TransitionContext {
        public IUIViewControllerContextTransitioning Transition { get; internal set; }

        public IContentPresenter Presenter { get; internal set; }

        public bool IsPresenting { get; internal set; } = false;

        public UIView AnimatingView { get; internal set; }

        public TransitionKind TransitionKind { get; set; }

        /// <summary>
        /// Modal dismissing and presenting split Modal kind by IsPresenting; other kinds make both
        /// false.
        /// </summary>
        public bool IsModalDismissing {
            get {
                return TransitionKind == TransitionKind.Modal && !IsPresenting;
            }
        }

        public bool IsModalPresenting {
            get {
                return TransitionKind == TransitionKind.Modal && IsPresenting;
            }
        }

        public CGRect TargetViewFinalFrame {
            get {
                UIViewController targetViewController = Transition.GetViewControllerForKey(UITransitionContext.ToViewControllerKey);
                return Transition.GetFinalFrameForViewController(targetViewController);
            }
        }

        /// <summary>
        /// When presenting or pushing this is the outgoing view controller's view; otherwise it is
        /// the destination view controller's view.
        /// </summary>
        public UIView OriginalSourceView {
            get {
                return (IsPresenting || TransitionKind == TransitionKind.Push) ?
                        Transition.GetViewControllerForKey(UITransitionContext.FromViewControllerKey).View :
                        Transition.GetViewControllerForKey(UITransitionContext.ToViewControllerKey).View;
            }
        }

        /// <summary>
        /// Modal dismissals return AnimatingView, which the controller sets to the destination
        /// view; every other case falls back to OriginalSourceView.
        /// </summary>
        public UIView SourceView {
            get {
                switch (TransitionKind) {
                    case TransitionKind.Push: 
                    case TransitionKind.Popover:
                        return OriginalSourceView;
                    case TransitionKind.Modal:
                        return IsModalDismissing ? AnimatingView :
                                OriginalSourceView;
                }

                return OriginalSourceView;
            }
        }
    }
}

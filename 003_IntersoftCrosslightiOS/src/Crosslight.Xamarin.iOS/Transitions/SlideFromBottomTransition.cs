/*
 * Slides views vertically against the container's bottom edge. On presentation the incoming view
 * rises from below the container into its final frame. Otherwise the source view moves either to
 * the target's top or below the bottom edge, optionally fading out. Modal dismissals skip
 * positioning the animating view.
 */
using CoreGraphics;
using System;
using System.Threading.Tasks;
using UIKit;

namespace Intersoft.Crosslight.iOS {
    public class SlideFromBottomTransition : ViewTransitionBase {
        protected override nfloat DefaultVelocity {
            get {
                return .2f;
            }
        }

        public override async Task AnimateTransitionAsync(TransitionContext context) {
            CGRect originalTargetFrame = CGRect.Empty;

            if (!context.IsModalDismissing) {
                originalTargetFrame = context.TargetViewFinalFrame;

                context.AnimatingView.Alpha = 1f;

                // When presenting, the view starts at the container bottom so it rises; otherwise
                // it starts already at its final top, so only the source view visibly moves.
                context.AnimatingView.Frame = context.TargetViewFinalFrame.SetTop(
                    context.IsPresenting ? context.Transition.ContainerView.Bounds.Bottom : originalTargetFrame.Top
                );
            }

            await AnimateNotifyAsync(context, () => {
                if (!context.IsModalDismissing) {
                    context.AnimatingView.Frame = originalTargetFrame;
                }

                if (!context.IsModalPresenting) {
                    UIView sourceView = context.SourceView;

                    if (FadeOutSource) {
                        sourceView.Alpha = 0f;
                    }

                    if (context.IsPresenting && !context.IsModalDismissing) {
                        sourceView.Frame = sourceView.Frame.SetTop(originalTargetFrame.Top);
                    }
                    else {
                        // The extra shadow radius takes the view fully out of sight, shadow
                        // included.
                        sourceView.Frame = sourceView.Frame.SetTop(
                            context.Transition.ContainerView.Bounds.Bottom +
                              (float)GetShadowRadius(context)
                        );
                    }
                }
            });
        }
    }
}

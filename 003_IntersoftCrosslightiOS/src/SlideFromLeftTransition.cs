/*
 * Slides the target view sideways into its final frame and pushes the source view off the opposite
 * side, all in one animation block run by AnimateNotifyAsync. The off-screen start position is set
 * before that block so the block has a place to animate from.
 */
using System;
using System.Threading.Tasks;

using CoreGraphics;
using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
    public class SlideFromLeftTransition : ViewTransitionBase
    {
        protected override nfloat DefaultVelocity
        {
            get
            {
                return (nfloat)0.2f;
            }
        }
        
        #region Methods
        /// <summary>
        /// Animate the transition
        /// </summary>
        async public override Task AnimateTransitionAsync(TransitionContext context)
        {
            //Define the views that are going to be displayed before beginning any animation
            CGRect originalTargetFrame = CGRect.Empty;

            // During a modal dismissal the animating view keeps its current frame, and only the
            // source view moves.
            if (!context.IsModalDismissing)
            {
                originalTargetFrame = context.TargetViewFinalFrame;
                context.AnimatingView.Alpha = 1;
                // For a 320-wide frame, presenting starts at x = -320 and dismissing starts at x =
                // 320, and both then slide to the saved final frame.
                context.AnimatingView.Frame = context.TargetViewFinalFrame.SetLeft(context.IsPresenting ? 0 - context.TargetViewFinalFrame.Width
                                                                                                        : context.TargetViewFinalFrame.Width);
            }
            
            await AnimateNotifyAsync(context, () =>
            {
                UIView animatingView = context.AnimatingView;

                if (!context.IsModalDismissing)
                    animatingView.Frame = originalTargetFrame;

                // A modal presentation leaves the source view unchanged.
                if (context.IsModalPresenting)
                    return;

                UIView sourceView = context.SourceView;

                if (FadeOutSource)
                    sourceView.Alpha = 0;

                if (context.IsPresenting && !context.IsModalDismissing)
                {
                    sourceView.Frame = sourceView.Frame.SetLeft(sourceView.Frame.Width);
                }
                else
                {
                    // Otherwise the source exits to the left; for a 320-wide view it ends at x =
                    // -320 minus the shadow radius.
                    sourceView.Frame = sourceView.Frame.SetLeft(0 - sourceView.Frame.Width - (nfloat)GetShadowRadius(context));
                }
            });
        }
        #endregion
    }
}

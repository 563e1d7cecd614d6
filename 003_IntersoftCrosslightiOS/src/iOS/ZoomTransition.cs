/*
 * Zooms and fades the target view between a scaled transform and identity, and can also shrink the
 * original source view behind it. Start values are set on the animating view before
 * AnimateNotifyAsync, the block animates to the end values, and the transform is reset to identity
 * afterwards. SubtleZoomTransition reuses the same flow with smaller scale ratios.
 */
using System;
using System.Threading.Tasks;

using Intersoft.Crosslight;
using CoreGraphics;
using UIKit;
using Foundation;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// This class implements a view transition that zooms the target view in when presenting
    /// and out when dismissing, fading it in at the same time.
    /// </summary>
    public class ZoomTransition : ViewTransitionBase
    {
        bool zoomOutSource;

        #region Properties
        public bool ZoomOutSource
        {
            get
            {
                return zoomOutSource;
            }
            set
            {
                zoomOutSource = value;
            }
        }
        
        /// <summary>
        /// Scale the view zooms from when presenting; 1.3 means it starts 30% larger and shrinks to
        /// its normal size.
        /// </summary>
        public virtual nfloat InitialScaleRatio
        {
            get
            {
                return (nfloat)1.3f;
            }
        }

        /// <summary>
        /// Scale a dismissing view animates to; it defaults to InitialScaleRatio, so the view grows
        /// as it leaves.
        /// </summary>
        public virtual nfloat DismissScaleRatio
        {
            get
            {
                return InitialScaleRatio;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Animate the transition
        /// </summary>
        async public override Task AnimateTransitionAsync(TransitionContext context)
        {
            //Define the views that are going to be displayed before beginning any animation
            CGAffineTransform animatingViewInitialTransform = CGAffineTransform.MakeIdentity();
            CGAffineTransform animatingViewFinalTransform = CGAffineTransform.MakeScale(InitialScaleRatio, InitialScaleRatio);

            if (!context.IsPresenting)
            {
                animatingViewFinalTransform = CGAffineTransform.MakeScale(DismissScaleRatio, DismissScaleRatio);
            }
            else
            {
                context.AnimatingView.Alpha = 0;
            }

            // Presenting starts at the scaled transform and dismissing starts at identity; the
            // block below animates the opposite way.
            context.AnimatingView.Transform = context.IsPresenting ? animatingViewFinalTransform : animatingViewInitialTransform;
            
            await AnimateNotifyAsync(context, () =>
            {
                UIView animatingView = context.AnimatingView;
                animatingView.Alpha = 1;
                animatingView.Transform = context.IsPresenting ? animatingViewInitialTransform : animatingViewFinalTransform;

                // When ZoomOutSource is set, the original source view shrinks to 90% while
                // presenting and returns to full size while dismissing.
                if (ZoomOutSource)
                    context.OriginalSourceView.Transform = context.IsPresenting ? CGAffineTransform.MakeScale((nfloat)0.9f, (nfloat)0.9f) : CGAffineTransform.MakeIdentity();
                
                if (context.IsModalPresenting)
                    return;

                if (FadeOutSource)
                    context.SourceView.Alpha = 0;
            });

            // Clears the scale once the animation finishes, so the view is left at its normal
            // size.
            context.AnimatingView.Transform = CGAffineTransform.MakeIdentity();
        }
        #endregion
    }

    /// <summary>
    /// Milder variant: presenting zooms down from 110%, and dismissing shrinks the view to 95%
    /// instead of enlarging it.
    /// </summary>
    public class SubtleZoomTransition : ZoomTransition
    {
        public override nfloat InitialScaleRatio
        {
            get
            {
                return (nfloat)1.1f;
            }
        }

        public override nfloat DismissScaleRatio
        {
            get
            {
                return (nfloat)0.95f;
            }
        }
    }
}

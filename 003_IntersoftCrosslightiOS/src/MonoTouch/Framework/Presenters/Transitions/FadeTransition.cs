/*
 * Fades the animating view in when presenting and out when dismissing, through the base class's
 * timed spring animation.
 */
using System;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.iOS
{
    public class FadeTransition : ViewTransitionBase
    {
        #region Methods

        public override async Task AnimateTransitionAsync(TransitionContext context)
        {
            // Sets the start value first, so presenting animates alpha from 0 to 1.
            context.AnimatingView.Alpha = context.IsPresenting ? 0 : 1;

            await AnimateNotifyAsync(context, () =>
            {
                context.AnimatingView.Alpha = context.IsPresenting ? 1 : 0;
            });
        }

        #endregion
    }
}

using System.Threading.Tasks;
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public class ScaleTransition : ViewTransitionBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ScaleTransition"/> zoom out source.
        /// </summary>
        /// <value>
        /// <c>true</c> if zoom out source should be animated; otherwise, <c>false</c>.
        /// </value>
        /// <returns>
        /// <c>true</c> if zoom out source should be animated; otherwise, <c>false</c>.
        /// </returns>
        private bool zoomOutSource = default(bool);
        public bool ZoomOutSource
        {
            get { return zoomOutSource; }
            set { zoomOutSource = value; }
        }

        #endregion

        #region Methods

        public override double GetTransitionDuration(TransitionContext context)
        {
            // Use a fixed 300ms duration when dismissing.
            if (!context.IsPresenting)
            {
                return 0.3;
            }

            return base.GetTransitionDuration(context);
        }

        public override async Task AnimateTransitionAsync(TransitionContext context)
        {
            var scale = CGAffineTransform.MakeIdentity();
            var smallerScale = CGAffineTransform.MakeScale(0.1f, 0.1f);

            if (context.IsPresenting == false)
                smallerScale = CGAffineTransform.MakeScale(0.7f, 0.7f);

            context.AnimatingView.Transform = context.IsPresenting ? smallerScale : scale;

            await AnimateNotifyAsync(context, () =>
            {
                context.AnimatingView.Transform = context.IsPresenting ? scale : smallerScale;

                if (context.IsPresenting && ZoomOutSource)
                    context.OriginalSourceView.Transform = CGAffineTransform.MakeScale(0.9f, 0.9f);
                else
                    context.OriginalSourceView.Transform = CGAffineTransform.MakeIdentity();

                if (!context.IsModalPresenting)
                {
                    if (FadeOutSource)
                    {
                        context.SourceView.Alpha = 0;
                    }
                }
            });

            context.AnimatingView.Transform = CGAffineTransform.MakeIdentity();
        }

        #endregion
    }
}

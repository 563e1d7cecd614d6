using System;
using System.Threading.Tasks;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public abstract class ViewTransitionBase : IViewTransition
    {
        #region Properties

        /// <summary>
        /// Gets or sets the transition completed.
        /// </summary>
        private Action<UIViewController> transitionCompleted;
        /// <summary>
        /// Gets or sets the transition completed.
        /// </summary>
        /// <value>The transition completed.</value>
        public Action<UIViewController> TransitionCompleted
        {
            get { return transitionCompleted; }
            set { transitionCompleted = value; }
        }

        /// <summary>
        /// Gets or sets the transition duration.
        /// </summary>
        private double transitionDuration;
        /// <summary>
        /// Gets or sets the transition duration.
        /// </summary>
        /// <value>The transition duration.</value>
        public double TransitionDuration
        {
            get { return transitionDuration; }
            set { transitionDuration = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewTransitionBase"/> fade out source.
        /// </summary>
        /// <value>
        /// <c>true</c> if fade out source should be animated; otherwise, <c>false</c>.
        /// </value>
        /// <returns>
        /// <c>true</c> if fade out source should be animated; otherwise, <c>false</c>.
        /// </returns>
        private bool fadeOutSource = default(bool);
        public bool FadeOutSource
        {
            get { return fadeOutSource; }
            set { fadeOutSource = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ViewTransitionBase"/> bounce.
        /// </summary>
        /// <value>
        /// <c>true</c> if bounce; otherwise, <c>false</c>.
        /// </value>
        /// <returns>
        /// <c>true</c> if bounce; otherwise, <c>false</c>.
        /// </returns>
        private bool bounce = default(bool);
        public bool Bounce
        {
            get { return bounce; }
            set { bounce = value; }
        }

        protected virtual nfloat DefaultVelocity
        {
            get { return 0f; }
        }

        protected virtual double DefaultDelay
        {
            get { return 0f; }
        }

        #endregion

        #region Methods

        public ViewTransitionBase()
        {
            TransitionDuration = 0.5;

            FadeOutSource = true;
        }

        public virtual double GetTransitionDuration(TransitionContext context)
        {
            if (context.Presenter != null)
                return context.Presenter.Settings.TransitionDuration;

            return TransitionDuration;
        }

        public virtual float GetShadowRadius(TransitionContext context)
        {
            if (context.Presenter != null)
                return context.Presenter.Settings.ContentShadowRadius;

            return 0;
        }

        public abstract Task AnimateTransitionAsync(TransitionContext context);

        protected virtual Task AnimateNotifyAsync(TransitionContext context, Action animations)
        {
            UIViewAnimationOptions animationOptions = (context.IsPresenting ? UIViewAnimationOptions.CurveEaseIn : UIViewAnimationOptions.CurveEaseOut) | UIViewAnimationOptions.BeginFromCurrentState;

            float springDamping = 1f;
            nfloat springVelocity = DefaultVelocity;

            if (context.IsPresenting == true && Bounce == true)
            {
                springDamping = 0.8f;
                springVelocity = 0;
            }

            return UIView.AnimateNotifyAsync(GetTransitionDuration(context), DefaultDelay, springDamping, springVelocity, animationOptions, animations);
        }

        #endregion
    }
}

using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// Represents pan gestures.
    /// </summary>
    internal class UICarouselGestureRecognizer : UIPanGestureRecognizer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UICarouselGestureRecognizer"/> class.
        /// </summary>
        /// <param name="view">The view that contains gesture recognizer.</param>
        internal UICarouselGestureRecognizer(UICarouselView view)
            : base() { MinimumNumberOfTouches = 1; MaximumNumberOfTouches = 1; CarouselView = view; Delegate = new UIGestureRecognizerDelegate(); }
        private UICarouselView _view;

        /// <summary>
        /// Gets or sets a reference to the view that contains recognizer.
        /// </summary>
        /// <value>The view.</value>
        internal UICarouselView CarouselView
        {
            get { return _view; }
            set { _view = value; }
        }

        #region Overrides

        /// <summary>
        /// Invoked when recognizer get touches.
        /// Association of user touches with a gesture recognizer.
        /// </summary>
        /// <param name="touches">Represents a lazily evaluated immutable set of objects.</param> 
        /// <param name="evt">The event of objects.</param>
        public override void TouchesBegan(NSSet touches, UIEvent evt) 
        {
            base.TouchesBegan(touches, evt);
            CarouselView.CanFlipNext = true; 
        }

        /// <summary>
        /// Invoked when user touch ends.
        /// Association of user touches with a gesture recognizer.
        /// </summary>
        /// <param name="touches">Represents a lazily evaluated immutable set of objects.</param>
        /// <param name="evt">The event of objects</param>
        public override void TouchesEnded(NSSet touches, UIEvent evt) 
        {
            base.TouchesEnded(touches, evt);
            CarouselView.CanFlipNext = false; 
        }
        #endregion
    }

    /// <summary>
    /// Pan gesture recognizer delegate.
    /// </summary>
    internal class UIGestureRecognizerDelegate : UIKit.UIGestureRecognizerDelegate
    {
        /// <summary>
        /// Indicates that the recognizer receives the specified touch.
        /// </summary>
        /// <param name="recognizer">The recognizer.</param>
        /// <param name="touch">The specified touch.</param>
        /// <returns>Returns true if success, otherwise false.</returns>
        public override bool ShouldReceiveTouch(UIGestureRecognizer recognizer, UITouch touch)
        {
            return true;
        }

        /// <summary>
        /// Asks the delegate if the gesture recognizer should begin interpreting touches.
        /// </summary>
        /// <param name="recognizer">The recognizer.</param>
        /// <returns>Always true.</returns>
        public override bool ShouldBegin(UIGestureRecognizer recognizer)
        {
            return true;
        }

        /// <summary>
        /// Asks the delegate if two gesture recognizers should be allowed to recognize gestures simultaneously.
        /// </summary>
        /// <param name="gestureRecognizer">The recognizer.</param>
        /// <param name="otherGestureRecognizer">Another recognizer.</param>
        /// <returns>Always true.</returns>
        public override bool ShouldRecognizeSimultaneously(UIGestureRecognizer gestureRecognizer, UIGestureRecognizer otherGestureRecognizer)
        {
            return true;
        }
    }
}

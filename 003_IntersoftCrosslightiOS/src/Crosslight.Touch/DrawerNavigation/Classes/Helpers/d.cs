/*
 * A one-finger pan recognizer that keeps a target view and installs
 * DrawerPanGestureRecognizerDelegate, which decides when the pan may start and when it is
 * cancelled.
 */
using System;
using UIKit;
namespace Intersoft.Crosslight.iOS
{
	internal class DrawerPanGestureRecognizer : UIPanGestureRecognizer
	{
		private UIView targetView;

		public DrawerPanGestureRecognizer(UIView view, Action<UIPanGestureRecognizer> recognizer) : base(recognizer)
		{
			MaximumNumberOfTouches = 1;
			MinimumNumberOfTouches = 1;
			this.TargetView = view;
			base.Delegate = new DrawerPanGestureRecognizerDelegate();
		}

		internal UIView TargetView
		{
			get { return targetView; }
			set { targetView = value; }
		}
	}
}

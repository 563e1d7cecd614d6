using UIKit;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// Shows an activity toast on the owner's view, or on the key window.
	/// </summary>
	public class ActivityPresenter : IActivityPresenter
	{
		private static object owner;

		public void SetOwner (object owner)
		{
			ActivityPresenter.owner = owner;
		}

		public void Show (string message)
		{
			Show (message, ActivityStyle.Default);
		}

		public void Show (string message, ActivityStyle style)
		{
			Show (message, style, false);
		}

		public void Show (string message, ActivityStyle style, bool useOverlay)
		{
			object view = owner;

			if (owner is IViewModel)
			{
				var context = BindingManager.GetViewContext ((IViewModel)owner);
				if (context != null)
					view = ((UIViewController)context).View;
			}
			else if (owner is UIViewController)
			{
				view = ((UIViewController)owner).View;
			}

			var toast = new UIActivityToastView (message, style);
			toast.Settings.OverlayEnabled = useOverlay;
			toast.Show (view as UIView ?? UIApplication.SharedApplication.KeyWindow);

			owner = null;
		}

		public void Hide ()
		{
			// the activity shown is the one toast that may be visible at a time, whichever presenter showed it
			if (UIActivityToastView.current != null)
				UIActivityToastView.current.Hide ();
		}
	}
}

/*
 * Shows toast messages through UIToastView. Every Show overload funnels into the settings version,
 * and overloads without a duration pass null settings. The host is Settings.Owner when set,
 * otherwise the owner stored by SetOwner. A view-model owner resolves to its bound controller's
 * view. Any host that is not a UIView falls back to the application's key window.
 */
using UIKit;
using Intersoft.Crosslight.iOS.Views;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
	public class ToastPresenter : IToastPresenter
	{
		#region Fields

		/// <summary>
		/// Because the field is static, one pending owner is shared by all presenter instances.
		/// </summary>
		private static object owner;
		
		#endregion
		
		#region Properties

		static object OwnerForNext
		{
			get { return owner; }
			set { owner = value; }
		}

		#endregion

		#region IToastPresenter implementation
		
		public void SetOwner (object owner)
		{
			OwnerForNext = owner;
		}
		
		public void Show (string message)
		{
			Show (message, null, null, null);
		}
		
		public void Show (string message, double duration)
		{
			Show (message, null, null, new ToastSettings () { DisplayDuration = duration });
		}

		public void Show (string message, string title)
		{
			Show (message, title, null, null);
		}
		
		public void Show (string message, string title, string image)
		{
			Show (message, title, image, null);
		}
		
		public void Show (string message, string title, double duration)
		{
			Show (message, title, null, new ToastSettings () { DisplayDuration = duration });
		}
		
		public void Show (string message, string title, string image, double duration)
		{
			Show (message, title, image, new ToastSettings () { DisplayDuration = duration });
		}
		
		public void Show (string message, string title, string image, double duration, ToastGravity gravity)
		{
			Show (message, title, image, new ToastSettings () { DisplayDuration = duration, Gravity = gravity });
		}
		
		public void Show (string message, string title, string image, ToastSettings settings)
		{
			var toast = new UIToastView (message, title, image);
			
			object keyWindow = OwnerForNext;
			
			toast.Settings = settings;
			
			if (toast.Settings != null)
			{
				if (toast.Settings.Owner != null)
				{
					keyWindow = toast.Settings.Owner;

					if (toast.Settings.Owner is IViewModel)
					{
						var context = BindingManager.GetViewContext ((IViewModel)toast.Settings.Owner);
						if (context != null)
							keyWindow = ((UIViewController)context).View;
					}
					else if (toast.Settings.Owner is UIView)
					{
						keyWindow = (UIView)toast.Settings.Owner;
					}
				}
			}
			
			// Example: a view model with no view context stays a view model, fails this test and
			// falls back to the key window, as does a null owner.
			if (!(keyWindow is UIView))
			{
				keyWindow = UIApplication.SharedApplication.KeyWindow;
			}
			
			toast.Show ((UIView)keyWindow);

			// Cleared so that a SetOwner call applies to the next toast only.
			OwnerForNext = null;
		}
		
		#endregion
	}
}

/*
 * Routes iOS remote-notification callbacks to a pluggable IPushNotificationDelegate.
 * WillFinishLaunching creates that handler through the activator service unless a subclass has
 * already set one. Every later callback forwards to the handler and does nothing while it is null.
 * A notification found in the launch options is forwarded the same way as one received while
 * running.
 */
namespace Intersoft.Crosslight.iOS
{
	using UIKit;

	public class UIPushApplicationDelegate : UIApplicationDelegate
	{
		private IPushNotificationDelegate pushNotificationDelegate;

        public UIPushApplicationDelegate() : base()
        {
        }

        public UIPushApplicationDelegate(System.IntPtr handle) : base(handle)
        {
        }

		public UIPushApplicationDelegate(Foundation.NSObjectFlag t) : base(t)
		{
		}

		/// <summary>
		/// Virtual with a protected setter, so a subclass can supply its own handler, which the
		/// launch step then keeps.
		/// </summary>
		public virtual IPushNotificationDelegate PushNotificationDelegate
		{
			get
			{
				return pushNotificationDelegate;
			}
			protected set
			{
				pushNotificationDelegate = value;
			}
		}

		public override bool WillFinishLaunching(UIApplication application, Foundation.NSDictionary launchOptions)
		{
			var result = base.WillFinishLaunching(application, launchOptions);

			// A handler assigned before launch, such as in a subclass constructor, is not
			// replaced.
			if (PushNotificationDelegate == null)
				PushNotificationDelegate = this.GetService<IActivatorService>().CreateInstance<IPushNotificationDelegate>();

			return result;
		}

		protected override void CheckForNotifications(UIApplication application, Foundation.NSDictionary launchOptions)
		{
			base.CheckForNotifications(application, launchOptions);

			// Launch options may be null; the payload is forwarded only when it is present and is
			// a dictionary.
			if (launchOptions != null)
			{
				if (launchOptions.ContainsKey(UIApplication.LaunchOptionsRemoteNotificationKey))
				{
					var pushOptions = launchOptions[UIApplication.LaunchOptionsRemoteNotificationKey] as Foundation.NSDictionary;
					if (pushOptions != null)
					{
						if (PushNotificationDelegate != null)
						{
							PushNotificationDelegate.OnNotificationReceived(application, pushOptions);

							// The badge is cleared only after a handler has received the payload.
							UIApplication.SharedApplication.ApplicationIconBadgeNumber = 0;
						}
					}
				}
			}
		}

		public override void DidReceiveRemoteNotification(UIApplication application, Foundation.NSDictionary userInfo, System.Action<UIBackgroundFetchResult> completionHandler)
		{
			if (PushNotificationDelegate != null)
				PushNotificationDelegate.OnNotificationReceived(application, userInfo);

			// Reports NewData whether or not a handler exists.
			if (completionHandler != null)
				completionHandler(UIBackgroundFetchResult.NewData);
		}

		public override void FailedToRegisterForRemoteNotifications(UIApplication application, Foundation.NSError error)
		{
			if (PushNotificationDelegate != null)
				PushNotificationDelegate.OnDeviceTokenRegistrationError(application, error);
		}

		public override void RegisteredForRemoteNotifications(UIApplication application, Foundation.NSData deviceToken)
		{
			if (PushNotificationDelegate != null)
				PushNotificationDelegate.OnDeviceTokenRegistrationSuccess(application, deviceToken);
		}
	}
}

/*
 * Chooses a platform initializer from the host's type and forwards each initialization step to it.
 * The choice is made on the first call and cached, so every later call uses that initializer even
 * if a different host is passed.
 */
using System.IO.IsolatedStorage;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
	public class DefaultAppInitializer : IApplicationInitializer
	{
		IApplicationInitializer appInitializer;

		IApplicationInitializer GetAppInitializer(IApplicationHost appHost)
		{
			if (this.appInitializer == null)
			{
				// A UIKit application delegate gets the UIKit initializer and a WatchKit interface
				// controller gets the watch initializer; any other host leaves the field null.
				if (appHost is UIKit.UIApplicationDelegate)
                {
                    this.appInitializer = new DefaultApplicationUIKitInitializer();
				}
                else if (appHost is WatchKit.WKInterfaceController)
                {
                    this.appInitializer = new Intersoft.Crosslight.iOS.Watch.WatchApplicationUIKitInitializer();
				}
			}

			return this.appInitializer;
		}

		public void InitializeServices(IApplicationHost appHost)
		{
			GetAppInitializer(appHost).InitializeServices(appHost);
		}

		public void InitializeComponents(IApplicationHost appHost)
		{
			GetAppInitializer(appHost).InitializeComponents(appHost);
		}

		public void InitializeApplication(IApplicationHost appHost)
		{
			GetAppInitializer(appHost).InitializeApplication(appHost);
		}

		/// <summary>
		/// Returns null; this class only delegates the three initialization steps.
		/// </summary>
		IApplicationService IApplicationInitializer.GetApplicationService(IApplicationContext context)
		{
			return null;
		}
	}
}

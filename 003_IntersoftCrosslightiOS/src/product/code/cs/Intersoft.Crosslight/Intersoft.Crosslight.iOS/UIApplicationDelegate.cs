using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using CoreGraphics;

using Foundation;

using UIKit;

using Intersoft.Crosslight.iOS.Views;

using Intersoft.Crosslight.Mobile;
using Intersoft.Crosslight.Security;

namespace Intersoft.Crosslight.iOS
{
	/// <summary>
	/// 
	/// </summary>
	public class UIApplicationDelegate : global::UIKit.UIApplicationDelegate, IApplicationHost, IServiceAccessor
	{
		IApplicationInitializer initializer;

		UIKit.UIApplication _application;
		UIKit.UIWindow _window;

		UIColor _tintColor;

		bool _firstLaunch;
		bool _perfomedNavigation;

		public UIApplicationDelegate()
		{
		}

		public UIApplicationDelegate(nint handle) : base(handle)
		{
		}

		public UIApplicationDelegate(NSObjectFlag t) : base(t)
		{
		}

		#region Properties

		/// <summary>
		/// Gets or sets the tint color associated with the application.
		/// </summary>
		/// <value>The tint color associated with the application.</value>
		/// <returns>A <see cref="T:UIKit.UIColor"/> object defining the tint color associated with the application.</returns>
		public virtual UIColor TintColor
		{
			get { return _tintColor; }
			private set { _tintColor = value; }
		}

		#endregion

		internal bool PerformedNavigation
		{
			get { return _perfomedNavigation; }
			set { _perfomedNavigation = value; }
		}

		/// <summary>
		/// Gets or sets whether the window's root view controller is being replaced.
		/// </summary>
		internal bool IgnoreWillPresent { get; set; }

		internal bool AllowInternalNavigation
		{
			get { return _firstLaunch; }
			set { _firstLaunch = value; }
		}

		/// <summary>
		/// Called are the main <see cref="T:UIKit.UIApplication"/> instance has been initialized but before it is completely loaded, thereby allowing for services to be initialized before the actual launch.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="launchOptions">The launch options.</param>
		/// <returns></returns>
		public override bool WillFinishLaunching(UIApplication application, NSDictionary launchOptions)
		{
			_application = application;

			RunFrameworkInitializer(application);
			RunAppInitializer(application);
			RunExternalInitializer(application);
			return true;
		}

		/// <summary>
		/// Called when the application has completely finished loaded and is now starting running.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="launchOptions">The launch options.</param>
		/// <returns></returns>
		public override bool FinishedLaunching(UIApplication application, NSDictionary launchOptions)
		{
			var service = GetService<IApplicationService>();

			var args = new StartParameter();
			var context = service.GetContext();

			GetService<IViewService>().RunOnBackgroundThread(() =>
			{
				ApplicationLicensing.ValidateLicense(this, () => 
				{ 
					GetService<IViewService>().RunOnUIThread(() =>
					{
						var toast = new UIToastView("Powered by Crosslight", "Evaluation Mode");
						toast.Settings = new ToastSettings
						{
							Gravity = ToastGravity.Top,
							DisplayDuration = 3.0
						};
						toast.Show(UIApplication.SharedApplication.KeyWindow);
					});
				});
			}, 50);

			if (initializer != null)
				initializer.InitializeApplication(this);

			service.OnStart(args);

			if (context.RootViewModelType != null)
			{
				Type viewType = ApplicationManager.FindViewContextType(new NavigationTarget(service.GetContext().RootViewModelType), (Type)null, false);

				if (viewType != null)
				{
					var viewController = UIViewControllerExtensions.CreateViewController(null, viewType, null);

					if (viewController == null)
						throw new Exception(String.Format("Unable to instantiate root view controller with type '{0}'. Make sure the type has a parameterless constructor.", viewType.ToString()));

					try
					{
						_window = new UIKit.UIWindow(UIKit.UIScreen.MainScreen.Bounds);

						_window.RootViewController = WrapRootViewController(viewController);

						if (TintColor != null)
							_window.TintColor = TintColor;

						_window.MakeKeyAndVisible();
					}
					catch (Exception ex)
					{
						if (ex.InnerException != null)
							Logger.Error(this, "Error occurred while running the app. See exception for details.", ex.InnerException);
						else
							Logger.Error(this, "Error occurred while running the app. See exception for details.", ex);

						throw ex;
					}


					context.RootViewModel = (viewController as ISupportViewModel).ViewModel;

					CheckForNotifications(application, launchOptions);

					service.OnActivate();

					PerformRootNavigation(viewController);
				}
				else
					throw new InvalidOperationException("The view context for the specified RootViewModel cannot be found.");
			}

			initializer = null;

			return true;
		}

		/// <summary>
		/// Performs the root controller navigation which basically entails pushing view models and their associated view controller on the navigation stacks. This will only be executed once.
		/// </summary>
		/// <param name="contentViewController">The content view controller instance.</param>
		internal void PerformRootNavigation(UIViewController contentViewController)
		{
			if (!PerformedNavigation)
			{
				if (contentViewController is ISupportViewModel)
				{
					var viewModel = (contentViewController as ISupportViewModel).ViewModel;

					if (viewModel != null)
					{
						if (viewModel is INavigable)
						{
							if (PerformNavigationOnUIThread)
							{
								_window.RootViewController.View.RunOnUIThread(10, () => (viewModel as INavigable).Navigated(new NavigatedParameter()));
							}
							else
								(viewModel as INavigable).Navigated(new NavigatedParameter());

							PerformedNavigation = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether to deliver the navigation event on the UI thread.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if the event should be delivered on the UI thread; otherwise, <c>false</c>.
		/// </value>
		protected virtual bool PerformNavigationOnUIThread
		{
			get { return false; }
		}

		/// <summary>
		/// This method is called after the application is launched and is responsible for checking if the application was launched as a result of a notification.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="launchOptions">The launch options.</param>
		protected virtual void CheckForNotifications(UIApplication application, NSDictionary launchOptions)
		{
			var service = GetService<IApplicationService>();

			if (launchOptions != null)
			{
				if (launchOptions.ContainsKey(UIApplication.LaunchOptionsLocalNotificationKey))
				{
					var notification = launchOptions[UIApplication.LaunchOptionsLocalNotificationKey] as UILocalNotification;

					if (notification != null)
					{
						service.OnNotificationReceived(CreateLocalNotification(notification));

						//clear the badge number since we don't need it anymore
						UIApplication.SharedApplication.ApplicationIconBadgeNumber = 0;
					}
				}
			}
		}
		
		/// <summary>
		/// Called when the application has received notification that it can perform any tasks it needs to keep its content up-to-date.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="completionHandler">The action that should be called on the main launch thread a when the run completes.</param>
		public override void PerformFetch(UIApplication application, System.Action<UIBackgroundFetchResult> completionHandler)
		{
			var service = GetService<IApplicationService>();

			if (service != null)
			{
				try
				{
					var context = new SyncContext(null, null);

					service.OnSync(context);

					completionHandler(UIBackgroundFetchResult.NewData);
				}
				catch
				{
					completionHandler(UIBackgroundFetchResult.Failed);
				}
			}
		}

		/// <summary>
		/// Gets the notification as a <see cref="LocalNotification"/> object from the specified notification object.
		/// </summary>
		/// <param name="notification">The notification object.</param>
		/// <returns>The <see cref="LocalNotification"/> object.</returns>
		private LocalNotification CreateLocalNotification(UILocalNotification notification)
		{
			LocalNotification result;
			Guid identifier;

			var localNotification = new LocalNotification(notification.UserInfo != null && Guid.TryParse(Convert.ToString(notification.UserInfo[MobileServices.NotificationService.NotificationIdentifierKey]), out identifier) ? identifier : Guid.NewGuid())
			{
				Title = notification.AlertAction,
				Message = notification.AlertBody,

				SoundName = notification.SoundName,
				HasAction = notification.HasAction,
				BadgeNumber = (int)notification.ApplicationIconBadgeNumber,
			};
			
			result = localNotification;

			if (notification.FireDate != null)
				result.ScheduledDate = notification.FireDate.ToDateTime();

			if (notification.RepeatInterval > 0)
			{
				result.AutoRepeat = true;

				switch (notification.RepeatInterval)
				{
					case NSCalendarUnit.Second:
						result.RepeatInterval = DateTimeInterval.Second;
						break;
					case NSCalendarUnit.Minute:
						result.RepeatInterval = DateTimeInterval.Minute;
						break;
					case NSCalendarUnit.Hour:
						result.RepeatInterval = DateTimeInterval.Hour;
						break;
					case NSCalendarUnit.Day:
						result.RepeatInterval = DateTimeInterval.Day;
						break;
					case NSCalendarUnit.Week:
						result.RepeatInterval = DateTimeInterval.Week;
						break;
					case NSCalendarUnit.Month:
						result.RepeatInterval = DateTimeInterval.Month;
						break;
					case NSCalendarUnit.Year:
						result.RepeatInterval = DateTimeInterval.Year;
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Receives the notification from the operating system and passes it along to the relevant service for further notification.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="notification">The notification object.</param>
		public override void ReceivedLocalNotification(UIApplication application, UILocalNotification notification)
		{
			var service = GetService<IApplicationService>();

			if (notification != null)
			{
				service.OnNotificationReceived(CreateLocalNotification(notification));
			}
		}

		/// <summary>
		/// Called when the application has entered the background.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		public override void DidEnterBackground(UIApplication application)
		{
			GetService<IApplicationService>().OnDeactivate();
		}

		/// <summary>
		/// Called when the application is about to move from the active to inactive state. This can occur for certain types of temporary interruptions (such as an incoming phone call or SMS message).
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		public override void OnResignActivation(UIApplication application)
		{
			GetService<IApplicationService>().OnPause();
		}

		/// <summary>
		/// Called as part of the transition from the background to the inactive state; here you can undo many of the changes made on entering the background.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		public override void WillEnterForeground(UIApplication application)
		{
			GetService<IApplicationService>().OnResume();
		}

		/// <summary>
		/// Called when the application is about to quit completely; any offline caching or local storage should be created here and such like.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		public override void WillTerminate(UIApplication application)
		{
			GetService<IApplicationService>().OnTerminate();
		}

		/// <summary>
		/// Asks the delegate to adjust its view during the animation of a status bar orientation change.
		/// </summary>
		/// <param name="application">The <see cref="UIKit.UIApplication"/> instance.</param>
		/// <param name="newStatusBarOrientation">The new status bar orientation.</param>
		/// <param name="duration">The duration.</param>
		public override void WillChangeStatusBarOrientation(UIApplication application, UIKit.UIInterfaceOrientation newStatusBarOrientation, double duration)
		{
			if (application.KeyWindow != null)
			{
				foreach (var subview in application.KeyWindow.Subviews)
				{
 					if (subview is UIToastView.UIStaticView)
					{
						RotateView(subview, newStatusBarOrientation, duration);
					}
				}
			}
		}

		/// <summary>
		/// Rotates the <see cref="UIView"/> based on the specified statu bar orientation over the specified duration.
		/// </summary>
		/// <param name="view">The view.</param>
		/// <param name="statusBarOrientation">The status bar orientation.</param>
		/// <param name="duration">The duration.</param>
		/// <remarks>We don't need this for iOS 8 since the view is already compensated automatically.</remarks>
		private void RotateView(UIView view, UIInterfaceOrientation statusBarOrientation, double duration)
		{
			float rotation = 0.0f;

			if (UIApplication.SharedApplication.KeyWindow.RootViewController.IsOS8())
				return;

			switch (statusBarOrientation)
			{
				case UIInterfaceOrientation.LandscapeLeft:
					rotation = -90;
					break;
				case UIInterfaceOrientation.LandscapeRight:
					rotation = 90;
					break;
				case UIInterfaceOrientation.PortraitUpsideDown:
					rotation = 180;
					break;
				default:
					break;
			}

			UIView.Animate(duration, () =>
			{
				view.Transform = CGAffineTransform.MakeRotation((float)(rotation / 180.0f * Math.PI));

				view.Center = (view as UIToastView.UIStaticView).Owner.GetCenterPointRotated(view, rotation);
			});
		}

		private void RunFrameworkInitializer(UIApplication application)
		{
			var defaultInitializer = new DefaultAppInitializer();

			defaultInitializer.InitializeServices(this);
			defaultInitializer.InitializeComponents(this);

			defaultInitializer.InitializeApplication(this);
		}

		private void RunAppInitializer(UIApplication application)
		{
			initializer = ApplicationManager.GetAppInitializer(GetType().Assembly);

			if (initializer != null)
			{
				initializer.InitializeServices(this);

				var service = initializer.GetApplicationService(GetService<IApplicationService>().GetContext());

				if (service != null)
					ServiceProvider.AddService<IApplicationService>(service);

				initializer.InitializeComponents(this);
			}
		}

		private void RunExternalInitializer(UIApplication application)
		{
			var assemblies = (this as IApplicationHost).GetLoadedAssemblies().Where(a => !a.FullName.Contains("System") && !a.FullName.Contains("Microsoft")
				&& !a.FullName.Contains("mscorlib") && !a.FullName.ToLowerInvariant().Contains("mono"));

			if (assemblies != null && assemblies.Count() > 0)
			{
				foreach (var assembly in assemblies)
				{
					var attr = assembly.GetCustomAttribute(typeof(AutoInitializeServicesAttribute));

					if (attr != null)
					{
						var type = assembly.GetExportedTypes().FirstOrDefault(t => typeof(IServiceInitializer).IsAssignableFrom(t));

						IServiceInitializer initializer = Activator.CreateInstance(type) as IServiceInitializer;
						initializer.InitializeServices(this);
					}
				}
			}
		}

		#region IApplicationHost Members

		/// <summary>
		/// Gets the application instance.
		/// </summary>
		/// <value>The application instance.</value>
		/// <returns>Returns an <see cref="T:System.Object"/> which defines the application instance.</returns>
		public object ApplicationInstance
		{
			get { return _application; }
		}

		/// <summary>
		/// Gets the type of the underlying application instance.
		/// </summary>
		/// <value>The type of the underlying application instance.</value>
		/// <returns>A <see cref="T:System.Type"/> object representing the type of the underlying application instance.</returns>
		public Type ApplicationType
		{
			get { return _application.GetType(); }
		}

		/// <summary>
		/// Gets a collection of the loaded assemblies of the application instance.
		/// </summary>
		/// <returns>A <see cref="T:System.Collections.Generic.IEnumerable`1"/> object containing collection of the loaded assemblies of the application instance.</returns>
		IEnumerable<Assembly> IApplicationHost.GetLoadedAssemblies()
		{
			return AppDomain.CurrentDomain.GetAssemblies().ToList();
		}

		#endregion

		#region IServiceAccessor Members

		/// <summary>
		/// Returns the service object of the specified type.
		/// </summary>
		/// <returns>The <see cref="!:TService"/> object implementation registered with the service provider.</returns>
		public TService GetService<TService>() where TService : class, IService
		{
			return ServiceProvider.GetService<TService>();
		}

		/// <summary>
		/// Returns the service object of the specified type and determines whether the instance to obtain should be a separate instance.
		/// </summary>
		/// <returns>The <see cref="!:TService"/> object implementation registered with the service provider.</returns>
		public TService GetService<TService>(bool newInstance) where TService : class, IService
		{
			return ServiceProvider.GetService<TService>(newInstance);
		}

		#endregion

		public static void PreserveAssembly(Assembly assembly)
		{
		}

		/// <summary>
		/// Wraps the initial content view controller into a <see cref="UINavigationController"/>.
		/// </summary>
		/// <param name="contentViewController">The content view controller.</param>
		/// <returns> A <see cref="UIViewController" /> to wrap the initial content view controller.</returns>
		protected virtual UIViewController WrapRootViewController(UIViewController contentViewController)
		{
			return new UINavigationController(contentViewController);
		}

		internal static bool IsWatch()
		{
			return ServiceProvider.GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Watch;
		}
	}
}

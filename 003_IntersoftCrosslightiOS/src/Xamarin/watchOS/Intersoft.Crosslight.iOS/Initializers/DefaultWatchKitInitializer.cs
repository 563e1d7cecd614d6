/*
 * Sets up the watchOS side of the application in the same two steps as the UIKit initializer.
 * InitializeServices builds a WatchApplicationContext, which records the device kind, model and OS
 * version, and registers services, including WatchKit navigation. InitializeComponents maps
 * WatchKit interface objects to binding adapters and registers presenters on the presenter
 * service. InitializeComponents fetches IPresenterService, which InitializeServices adds, so the
 * two must run in that order.
 */
using System;
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS.Watch
{
	internal class WatchApplicationUIKitInitializer : IApplicationInitializer
	{
		/// <param name="appHost">The application host.</param>
		public void InitializeServices(IApplicationHost appHost)
		{
			// Using WatchApplicationContext is what fills in the watch device and platform details
			// when the context is constructed.
			ApplicationContext context = new WatchApplicationContext(appHost.GetType(), appHost);

			var applicationService = new Intersoft.Crosslight.iOS.Services.ApplicationService(context);

			ServiceProvider.AddService<IViewService, Intersoft.Crosslight.iOS.Services.ViewService>();
			ServiceProvider.AddService<IFormBuilderService, Intersoft.Crosslight.iOS.Services.FormBuilderService>();

			ServiceProvider.AddService<IPresenterService, Intersoft.Crosslight.Services.PresenterService>();
			ServiceProvider.AddService<IApplicationService>(applicationService);
			ServiceProvider.AddService<IMobileService, Intersoft.Crosslight.Services.MobileService>();

            ServiceProvider.AddService<Intersoft.Crosslight.Services.IHashCryptographicService, Intersoft.Crosslight.iOS.Services.HashCryptographicService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ILocalStorageService, Intersoft.Crosslight.iOS.MobileServices.LocalStorageService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Services.ITypeResolverService, Intersoft.Crosslight.Services.DefaultTypeResolverService>();
			ServiceProvider.AddService<IActivatorService, Intersoft.Crosslight.Services.ActivatorService>();
            ServiceProvider.AddService<IResourceCacheService, Intersoft.Crosslight.iOS.Services.ResourceCacheService>();
            ServiceProvider.AddService<IImageLoaderService, Intersoft.Crosslight.iOS.Services.ImageLoaderService>();

            // Navigation is mapped to the WatchKit-specific WKNavigationService.
            ServiceProvider.AddService<INavigationService, Crosslight.iOS.Watch.Services.WKNavigationService>();

            ServiceProvider.AddService<IAccountStoreService, AccountStoreService>();
			ServiceProvider.AddService<ISyncService, SyncService>();

            // ILogService is added before the calls that configure it; as in the UIKit
            // initializer, every logger source gets an EmptyLogger.
            ServiceProvider.AddService<ILogService, LogService>();
            ServiceProvider.GetService<ILogService>().Register<EmptyLogger>();
            ServiceProvider.GetService<ILogService>().RegisterByCategory(o => s => new EmptyLogger(s));
            ServiceProvider.GetService<ILogService>().RegisterByType(o => s => new EmptyLogger(s.ToString()));

			// Device capabilities are mapped to the same iOS implementations that the UIKit
			// initializer uses.
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ICameraService, Crosslight.iOS.MobileServices.CameraService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMediaLibraryService, Crosslight.iOS.MobileServices.MediaLibraryService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMailService, Crosslight.iOS.MobileServices.MailService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IBrowserService, Crosslight.iOS.MobileServices.BrowserService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ITelephonyService, Crosslight.iOS.MobileServices.TelephonyService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMessagingService, Intersoft.Crosslight.iOS.MessagingService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMediaService, Crosslight.iOS.MobileServices.MediaService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ISocialService, Crosslight.iOS.MobileServices.SocialService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ILocationService, Crosslight.iOS.MobileServices.LocationService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMapService, Crosslight.iOS.MobileServices.MapService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IReachabilityService, Crosslight.iOS.MobileServices.ReachabilityService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.INotificationService, Crosslight.iOS.MobileServices.NotificationService>();
		}

        /// <param name="appHost">The application host.</param>
        public void InitializeComponents(IApplicationHost appHost)
        {
			//Binding Adapters

			BindingManager.AddDefaultBindingAdapter<WKControlBindingAdapterBase<WatchKit.WKInterfaceObject>>();
			// Each WatchKit interface type is paired with its own adapter, alongside the
			// WKControlBindingAdapterBase<WKInterfaceObject> adapter registered above as the
			// default.
			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceLabel, WKLabelBindingAdapter>();
			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceButton, WKButtonBindingAdapter>();
			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceSlider, WKSliderBindingAdapter>();
			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceSwitch, WKSwitchBindingAdapter>();
			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceTable, WKTableViewBindingAdapter>();

			BindingManager.AddBindingAdapter<WatchKit.WKInterfaceImage, WKImageBindingAdapter>();

			// Presenters are registered on the IPresenterService added in InitializeServices; this
			// method registers no form builders.
			ServiceProvider.GetService<IPresenterService>().Register<IMessagePresenter, MessagePresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IToastPresenter, ToastPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IActionPresenter, ActionPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IActivityPresenter, ActivityPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IDialogPresenter, DialogPresenter>();
        }

        public void InitializeApplication(IApplicationHost appHost)
        {
		}

        /// <summary>
        /// Returns null; the application service is registered in InitializeServices.
        /// </summary>
        IApplicationService IApplicationInitializer.GetApplicationService(IApplicationContext context)
        {
            return null;
        }
    }

	/// <summary>
	/// Application context for watch hosts that reads device and platform details from the current
	/// WatchKit device when it is constructed.
	/// </summary>
	public class WatchApplicationContext : ApplicationContext
	{
		public WatchApplicationContext(Type mainType, IApplicationHost appHost)
			: base(mainType, appHost)
		{
			Device.Kind = DeviceKind.Watch;

            // A screen width above 136 points is reported as the "42mm" model, and anything else
            // as "38mm".
            Device.Model = WatchKit.WKInterfaceDevice.CurrentDevice.ScreenBounds.Width > 136 ? "42mm" : "38mm";

			// SystemVersion is split on dots; for example, "2.1" gives major 2 and minor 1. At
			// least two numeric parts are expected, because values[1] and Int32.Parse are used
			// directly.
			string[] values = WatchKit.WKInterfaceDevice.CurrentDevice.SystemVersion.Split('.');

			Platform.MajorVersion = Int32.Parse(values[0]);
			Platform.MinorVersion = Int32.Parse(values[1]);
		}
	}
}

/*
 * Sets up the UIKit side of the application in two steps. InitializeServices creates the
 * application context and application service, then maps service interfaces to their UIKit and
 * shared implementations in ServiceProvider. InitializeComponents maps UIKit control types to
 * binding adapters and fills the presenter and form-builder services that it fetches from
 * ServiceProvider. Because it looks those services up, InitializeComponents depends on
 * InitializeServices having run first. InitializeApplication does nothing, and
 * GetApplicationService returns null.
 */
using Intersoft.Crosslight;

namespace Intersoft.Crosslight.iOS
{
    internal class DefaultApplicationUIKitInitializer : IApplicationInitializer
	{
		/// <param name="appHost">The application host.</param>
        public void InitializeServices(IApplicationHost appHost)
		{
            // The context is built from the host's runtime type and the host itself, and the
            // application service wraps this context.
            ApplicationContext context = new ApplicationContext(appHost.GetType(), appHost);

			var applicationService = new Intersoft.Crosslight.iOS.Services.ApplicationService(context);

            // Adds the two built-in controller types to this context's exported types.
            context.AddExportedType(typeof(SelectionTableViewController));
            context.AddExportedType(typeof(WebViewController));

			// Each AddService<TInterface, TImplementation> maps an interface to the implementation
			// type that ServiceProvider supplies for it.
			ServiceProvider.AddService<IViewService, Intersoft.Crosslight.iOS.Services.ViewService>();
			ServiceProvider.AddService<INavigationService, Intersoft.Crosslight.iOS.Services.NavigationService>();
			ServiceProvider.AddService<IFormBuilderService, Intersoft.Crosslight.iOS.Services.FormBuilderService>();

			ServiceProvider.AddService<IPresenterService, Intersoft.Crosslight.Services.PresenterService>();
			// Registered as the instance built above, so the service served is the one tied to
			// this context.
			ServiceProvider.AddService<IApplicationService>(applicationService);
			ServiceProvider.AddService<IMobileService, Intersoft.Crosslight.Services.MobileService>();

            ServiceProvider.AddService<Intersoft.Crosslight.Services.IHashCryptographicService, Intersoft.Crosslight.iOS.Services.HashCryptographicService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ILocalStorageService, Intersoft.Crosslight.iOS.MobileServices.LocalStorageService>();
            ServiceProvider.AddService<IResourceCacheService, Intersoft.Crosslight.iOS.Services.ResourceCacheService>();
            ServiceProvider.AddService<IImageLoaderService, Intersoft.Crosslight.iOS.Services.ImageLoaderService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Services.ITypeResolverService, Intersoft.Crosslight.Services.DefaultTypeResolverService>();
			ServiceProvider.AddService<IActivatorService, Intersoft.Crosslight.Services.ActivatorService>();

			ServiceProvider.AddService<IAccountStoreService, AccountStoreService>();
			ServiceProvider.AddService<ISyncService, SyncService>();

            // ILogService has to be registered before the three GetService calls below, which
            // configure it.
            ServiceProvider.AddService<ILogService, LogService>();
            // Every logger source resolves to EmptyLogger: by default, by category with the
            // category string passed on, and by type with the type's ToString() passed on.
            ServiceProvider.GetService<ILogService>().Register<EmptyLogger>();
            // The factory is curried: the outer lambda ignores its argument o and returns a
            // function from the category s to a logger.
            ServiceProvider.GetService<ILogService>().RegisterByCategory(o => s => new EmptyLogger(s));
            ServiceProvider.GetService<ILogService>().RegisterByType(o => s => new EmptyLogger(s.ToString()));

            // Device capabilities, from camera to notifications, are each mapped to their iOS
            // implementation.
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ICameraService, Crosslight.iOS.MobileServices.CameraService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMediaLibraryService, Crosslight.iOS.MobileServices.MediaLibraryService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMailService, Crosslight.iOS.MobileServices.MailService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IBrowserService, Crosslight.iOS.MobileServices.BrowserService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ITelephonyService, Crosslight.iOS.MobileServices.TelephonyService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMessagingService, Intersoft.Crosslight.iOS.MessagingService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IContactService, Crosslight.iOS.MobileServices.ContactService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMediaService, Crosslight.iOS.MobileServices.MediaService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ISocialService, Crosslight.iOS.MobileServices.SocialService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.ILocationService, Crosslight.iOS.MobileServices.LocationService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IMapService, Crosslight.iOS.MobileServices.MapService>();
            ServiceProvider.AddService<Intersoft.Crosslight.Mobile.IReachabilityService, Crosslight.iOS.MobileServices.ReachabilityService>();
			ServiceProvider.AddService<Intersoft.Crosslight.Mobile.INotificationService, Crosslight.iOS.MobileServices.NotificationService>();
        }

		public void InitializeComponents(IApplicationHost appHost)
        {
			//Binding Adapters

			BindingManager.AddDefaultBindingAdapter<ControlBindingAdapterBase<UIKit.UIView>>();
            // After the default ControlBindingAdapterBase<UIView> adapter registered above, each
            // line pairs a specific control type with its own adapter.
            BindingManager.AddBindingAdapter<UIKit.UILabel, UILabelBindingAdapter>();
            BindingManager.AddBindingAdapter<UIKit.UIBarButtonItem, UIBarButtonItemBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UITextField, UITextFieldBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UITextView, UITextViewBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UISwitch, UISwitchBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIDatePicker, UIDatePickerBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UISlider, UISliderBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIStepper, UIStepperBindingAdapter>();	
			BindingManager.AddBindingAdapter<UIKit.UISegmentedControl, UISegmentedControlBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIPickerView, UIPickerViewBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIProgressView, UIProgressViewBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIButton, UIButtonBindingAdapter>();
            BindingManager.AddBindingAdapter<UIKit.UIWebView, UIWebViewBindingAdapter>();
			// Pairs UIRoundedButton with the adapter that handles its Text, Command,
			// CommandParameter and IsSelected bindings.
			BindingManager.AddBindingAdapter<UIRoundedButton, UIRoundedButtonBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UITableView, UITableViewBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UICollectionView, UICollectionViewBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIViewController, UIViewControllerBindingAdapter>();
			BindingManager.AddBindingAdapter<UIKit.UIImageView, UIImageViewBindingAdapter>();

			BindingManager.AddBindingAdapter<UICarouselView, UICarouselViewBindingAdapter>();
            BindingManager.AddBindingAdapter<UIKit.UINavigationController, UINavigationViewControllerBindingAdapter>();
            BindingManager.AddBindingAdapter<UIMessageInputView, UIMessageInputViewBindingAdapter>();

			// Presenter interfaces are mapped on the IPresenterService registered in
			// InitializeServices, so that step must have run first.
			ServiceProvider.GetService<IPresenterService>().Register<IMessagePresenter, MessagePresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IToastPresenter, ToastPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IActionPresenter, ActionPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IActivityPresenter, ActivityPresenter>();
			ServiceProvider.GetService<IPresenterService>().Register<IDialogPresenter, DialogPresenter>();

			// Form view builders are registered, one per builder type, on the IFormBuilderService
			// added in InitializeServices.
			ServiceProvider.GetService<IFormBuilderService>().Register<ComponentViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<ListViewBuilder>();
            ServiceProvider.GetService<IFormBuilderService>().Register<SwitchViewBuilder>();
            ServiceProvider.GetService<IFormBuilderService>().Register<TextViewBuilder>();
            ServiceProvider.GetService<IFormBuilderService>().Register<DateViewBuilder>();
            ServiceProvider.GetService<IFormBuilderService>().Register<DateTimeViewBuilder>();
            ServiceProvider.GetService<IFormBuilderService>().Register<TimeViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<ButtonViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<SliderViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<SegmentedViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<PickerViewBuilder>();
			ServiceProvider.GetService<IFormBuilderService>().Register<NumericStepperViewBuilder>();
		}

        /// <summary>
        /// No work is left for this stage on UIKit hosts.
        /// </summary>
        public void InitializeApplication(IApplicationHost appHost)
        {
        }

		/// <summary>
		/// Returns null; the application service is registered directly in InitializeServices
		/// instead.
		/// </summary>
		IApplicationService IApplicationInitializer.GetApplicationService(IApplicationContext context)
		{
			return null;
		}
	}
}

/*
 * Sets up a small Crosslight app for the tests. The initializer registers the push-notification
 * and reporting services and returns a TestAppService, which makes HomeViewModel the root on start
 * and keeps received device tokens and notifications in lists. Launch loads the Crosslight
 * assemblies, makes a TestAppDelegate the shared application's delegate, runs both launch
 * callbacks and drains the main-thread queue. Service and Show read state that Launch creates, so
 * Launch must run first. Parallel test runs are disabled because every test drives the same shared
 * application and static service provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.iOS;
using Intersoft.Crosslight.Services.PushNotification;
using Intersoft.Crosslight.Services.Reporting;
using Intersoft.Crosslight.Services.Reporting.iOS;
using Intersoft.Crosslight.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intersoft.Crosslight.UI.Tests
{
    // The test app registers the push and reporting services as an app does (the example's initializer too); the
    // external initializers of 004 and 006 then join them at the start.
    public sealed class TestAppInitializer : IApplicationInitializer
    {
        /// <summary>
        /// Maps each service interface to its implementation in the static ServiceProvider so later
        /// lookups resolve to these classes.
        /// </summary>
        public void InitializeServices(IApplicationHost appHost)
        {
            ServiceProvider.AddService<IPushNotificationService, PushNotificationService>();
            ServiceProvider.AddService<IReportingService, ReportingService>();
        }

        public void InitializeComponents(IApplicationHost appHost) { }
        public void InitializeApplication(IApplicationHost appHost) { }
        /// <summary>
        /// Creates a new TestAppService on every call, bound to the context it is given.
        /// </summary>
        public IApplicationService GetApplicationService(IApplicationContext context) { return new TestAppService(context); }
    }

    public class TestAppService : ApplicationServiceBase
    {
        public TestAppService(IApplicationContext context) : base(context) { }

        /// <summary>
        /// Filled in arrival order by the overrides below and never cleared here, so entries from
        /// earlier launches are kept by the same instance.
        /// </summary>
        public List<DeviceToken> Tokens { get; } = new List<DeviceToken>();
        public List<Notification> Notifications { get; } = new List<Notification>();

        /// <summary>
        /// Show casts this root to INavigable to start its navigation from it.
        /// </summary>
        protected override void OnStart(StartParameter parameter) { SetRootViewModel<HomeViewModel>(); }
        protected override void OnDeviceTokenReceived(DeviceToken deviceToken) { Tokens.Add(deviceToken); }
        protected override void OnNotificationReceived(Notification notification) { Notifications.Add(notification); }
    }

    public class HomeViewModel : ViewModelBase { }

    public class HomeViewController : UIViewController<HomeViewModel> { }

    public class TestAppDelegate : UIPushApplicationDelegate { }

    public static class TestApp
    {
        /// <summary>
        /// Launches the test app as the stand-in host does, after loading the app's assemblies as iOS does.
        /// </summary>
        public static TestAppDelegate Launch(NSDictionary launchOptions = null)
        {
            // Loads each matching DLL beside the test binaries before the delegate starts; a file
            // that is not a valid assembly makes GetAssemblyName throw.
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "Intersoft.Crosslight*.dll"))
                Assembly.Load(AssemblyName.GetAssemblyName(file));

            var application = UIApplication.SharedApplication;
            var appDelegate = new TestAppDelegate();
            application.Delegate = appDelegate;

            // The delegate has to be attached before these calls, and the calls run in the
            // platform's launch order with the same options.
            appDelegate.WillFinishLaunching(application, launchOptions);
            appDelegate.FinishedLaunching(application, launchOptions);
            // Runs the work queued to the main thread during launch, so the root screen exists
            // when the delegate is returned.
            MainThread.Drain();

            return appDelegate;
        }

        public static TestAppService Service
        {
            // Throws InvalidCastException if the registered application service is not a
            // TestAppService.
            get { return (TestAppService)ServiceProvider.GetService<IApplicationService>(); }
        }

        /// <summary>
        /// Navigates from the home screen to the view model's screen and returns its view controller.
        /// </summary>
        public static UIViewController Show<TViewModel>(object data = null) where TViewModel : class, IViewModel
        {
            var home = (INavigable)Service.GetContext().RootViewModel;
            home.NavigationService.Navigate<TViewModel>(new NavigationParameter(data));
            // Navigation is queued to the main thread, so the new controller is only on the stack
            // after this drain.
            MainThread.Drain();

            // Assumes the key window's root is a navigation controller, as the launch sets up.
            return ((UINavigationController)UIApplication.SharedApplication.KeyWindow.RootViewController).TopViewController;
        }
    }
}

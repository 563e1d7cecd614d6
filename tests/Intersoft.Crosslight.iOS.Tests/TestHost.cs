using System.Collections.Generic;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intersoft.Crosslight.iOS.Tests
{
    // The test app: its initializer hands the framework a recording application service whose root view model is
    // StartViewModel, shown by StartViewController.
    public sealed class TestAppInitializer : IApplicationInitializer
    {
        public void InitializeServices(IApplicationHost appHost) { }
        public void InitializeComponents(IApplicationHost appHost) { }
        public void InitializeApplication(IApplicationHost appHost) { }
        public IApplicationService GetApplicationService(IApplicationContext context) { return new RecordingAppService(context); }
    }

    public class RecordingAppService : ApplicationServiceBase
    {
        public RecordingAppService(IApplicationContext context) : base(context) { }

        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// Only OnStart acts, by setting the root view model. Every hook records its name so tests
        /// can assert the call order.
        /// </summary>
        protected override void OnStart(StartParameter parameter) { Calls.Add("Start"); SetRootViewModel<StartViewModel>(); }
        protected override void OnActivate() { Calls.Add("Activate"); }
        protected override void OnPause() { Calls.Add("Pause"); }
        protected override void OnStop() { Calls.Add("Stop"); }
        protected override void OnResume() { Calls.Add("Resume"); }
        protected override void OnTerminate() { Calls.Add("Terminate"); }
        protected override void OnSync(SyncContext context) { Calls.Add("Sync"); }
        protected override void OnNotificationReceived(Notification notification) { Calls.Add("Notification " + notification.Message); }
    }

    public class StartViewModel : ViewModelBase { }

    public class StartViewController : UIViewController<StartViewModel> { }

    public class TestAppDelegate : UIApplicationDelegate { }

    public static class TestHost
    {
        /// <summary>
        /// Launches a new test app as the stand-in host's UIApplication.Main does: WillFinishLaunching runs the framework,
        /// app and external initializers, FinishedLaunching starts the app service and shows the root screen.
        /// </summary>
        public static TestAppDelegate Launch(NSDictionary launchOptions = null)
        {
            var application = UIApplication.SharedApplication;
            // Ends editing left over from an earlier launch so no first responder carries into the
            // new app.
            foreach (var window in application.Windows)
                window.EndEditing(true);

            var appDelegate = new TestAppDelegate();
            // The delegate must be in place before the launch calls below.
            application.Delegate = appDelegate;

            // WillFinishLaunching runs the initializers, so it must come before FinishedLaunching,
            // which starts the app service.
            appDelegate.WillFinishLaunching(application, launchOptions);
            appDelegate.FinishedLaunching(application, launchOptions);

            // the start checks the licence in the background and, finding none, shows its toast on the key window:
            // wait for it, so that it lands before the test goes on
            for (var waited = 0; waited < 5000 && !System.Linq.Enumerable.Any(application.KeyWindow.Subviews, o => o.GetType().Name == "UIStaticView"); waited += 10)
            {
                // Poll every 10 ms for up to 5 s. If the toast never appears, Launch still returns
                // after the limit.
                System.Threading.Thread.Sleep(10);
                MainThread.Drain();
            }

            return appDelegate;
        }
    }
}

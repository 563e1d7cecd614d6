using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Intersoft.Crosslight.iOS.Tests
{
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

        protected override void OnStart(StartParameter parameter) { Calls.Add("Start"); SetRootViewModel<StartViewModel>(); }
        protected override void OnActivate() { Calls.Add("Activate"); }
        protected override void OnPause() { Calls.Add("Pause"); }
        protected override void OnResume() { Calls.Add("Resume"); }
        protected override void OnTerminate() { Calls.Add("Terminate"); }
        protected override void OnSync(SyncContext context) { Calls.Add("Sync"); }
        protected override void OnNotificationReceived(Notification notification) { Calls.Add("Notification " + notification.Message); }
    }

    public class StartViewModel : ViewModelBase { }

    public class StartViewController : UIViewController<StartViewModel> { }

    public class TestAppDelegate : UIApplicationDelegate { }

    public class AppStartTests
    {
        [Fact]
        public void ExampleStartsOnTheHostAndShowsItsRootScreen()
        {
            var example = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../examples/CrosslightExample/bin/Debug/net10.0/CrosslightExample.dll"));
            var start = new ProcessStartInfo("dotnet", "\"" + example + "\"") { RedirectStandardOutput = true, UseShellExecute = false };

            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));

                Assert.Contains("UIWindow", output);
                Assert.Contains("Root: UINavigationController > HomeViewController", output);
                Assert.Contains("\"Hello from Crosslight\"", output);
                Assert.Contains("\"Powered by Crosslight\"", output);
            }
        }

        [Fact]
        public void LifecycleCallsReachTheApplicationService()
        {
            var application = UIApplication.SharedApplication;
            var appDelegate = new TestAppDelegate();
            application.Delegate = appDelegate;

            var notification = new UILocalNotification { AlertBody = "at launch" };
            var options = NSDictionary.FromObjectAndKey(notification, UIApplication.LaunchOptionsLocalNotificationKey);

            appDelegate.WillFinishLaunching(application, options);
            appDelegate.FinishedLaunching(application, options);

            var service = (RecordingAppService)ServiceProvider.GetService<IApplicationService>();
            var rootViewModel = service.GetContext().RootViewModel;
            Assert.IsType<StartViewModel>(rootViewModel);
            Assert.IsType<StartViewController>(((UINavigationController)application.KeyWindow.RootViewController).TopViewController);

            appDelegate.OnResignActivation(application);
            appDelegate.DidEnterBackground(application);
            appDelegate.PerformFetch(application, result => { });
            appDelegate.WillEnterForeground(application);
            appDelegate.ReceivedLocalNotification(application, new UILocalNotification { AlertBody = "running" });
            appDelegate.WillTerminate(application);

            Assert.Equal(new[] { "Start", "Notification at launch", "Activate", "Pause", "Pause", "Sync", "Resume", "Notification running", "Terminate" }, service.Calls);
            Assert.Equal(ApplicationState.Terminated, service.State);
        }
    }
}

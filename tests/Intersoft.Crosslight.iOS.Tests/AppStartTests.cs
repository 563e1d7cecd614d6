/*
 * Runs two end-to-end checks of application start. The first starts the built example app in its
 * own dotnet process and searches its standard output for the window, the root navigation path and
 * two label texts. The second launches the host with a local notification in the launch options.
 * It then drives the delegate through resign, background, fetch, foreground, a live notification
 * and termination. Finally it compares the application service's recorded calls and its final
 * state with the expected sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Foundation;
using UIKit;
using Intersoft.Crosslight;
using Intersoft.Crosslight.ViewModels;
using Xunit;


namespace Intersoft.Crosslight.iOS.Tests
{
    public class AppStartTests
    {
        [Fact]
        public void ExampleStartsOnTheHostAndShowsItsRootScreen()
        {
            // Goes up five directories from the test output folder and into the example's Debug
            // build output, so the example has to be built before this test runs.
            var example = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../examples/CrosslightExample/bin/Debug/net10.0/CrosslightExample.dll"));
            // The path is quoted so spaces survive, and output is redirected so it can be read
            // below, which needs UseShellExecute off.
            var start = new ProcessStartInfo("dotnet", "\"" + example + "\"") { RedirectStandardOutput = true, UseShellExecute = false };

            using (var process = Process.Start(start))
            {
                // Reading to the end before waiting keeps a full output pipe from blocking the
                // child. ReadToEnd returns only when the process closes its output.
                var output = process.StandardOutput.ReadToEnd();
                // WaitForExit returns false after 60 seconds, which fails the test.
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
            var notification = new UILocalNotification { AlertBody = "at launch" };
            var appDelegate = TestHost.Launch(NSDictionary.FromObjectAndKey(notification, UIApplication.LaunchOptionsLocalNotificationKey));
            var application = UIApplication.SharedApplication;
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

            // Launch gives Start, the launch notification and Activate. After that, each delegate
            // call adds one entry: resign gives Pause, background Stop, fetch Sync, foreground
            // Resume, the local notification its text, and WillTerminate Terminate.
            Assert.Equal(new[] { "Start", "Notification at launch", "Activate", "Pause", "Stop", "Sync", "Resume", "Notification running", "Terminate" }, service.Calls);
            Assert.Equal(ApplicationState.Terminated, service.State);
        }
    }
}

// Stand-in for Apple's UIKit application object and host (UIApplication, UIApplicationDelegate, UILocalNotification,
// UIUserNotificationSettings). UIApplication.Main does the host's part: it gives the app its container (a new home
// folder), creates the application and the delegate named, launches them and runs the main-thread queue until the
// process is asked to stop (SIGINT/SIGTERM).
// URL opening, push registration and launch options answer from the static state a caller sets.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit
{
    [Register("UIApplication")]
    public class UIApplication : UIResponder
    {
        public const double BackgroundFetchIntervalMinimum = 0;
        public const double BackgroundFetchIntervalNever = double.MaxValue;

        public static readonly NSString DidChangeStatusBarFrameNotification = new NSString("UIApplicationDidChangeStatusBarFrameNotification");
        public static readonly NSString WillChangeStatusBarOrientationNotification = new NSString("UIApplicationWillChangeStatusBarOrientationNotification");
        public static readonly NSString DidChangeStatusBarOrientationNotification = new NSString("UIApplicationDidChangeStatusBarOrientationNotification");
        public static readonly NSString StatusBarOrientationUserInfoKey = new NSString("UIApplicationStatusBarOrientationUserInfoKey");
        public static readonly NSString LaunchOptionsLocalNotificationKey = new NSString("UIApplicationLaunchOptionsLocalNotificationKey");
        public static readonly NSString LaunchOptionsRemoteNotificationKey = new NSString("UIApplicationLaunchOptionsRemoteNotificationKey");

        private static UIApplication shared;
        private readonly List<UIWindow> windows = new List<UIWindow>();
        private readonly List<UILocalNotification> scheduled = new List<UILocalNotification>();
        private UIInterfaceOrientation statusBarOrientation = UIInterfaceOrientation.Portrait;

        // What the device and Apple's servers answer; set by the caller (a test or the example).
        public static NSDictionary LaunchOptions { get; set; }
        public static readonly List<string> InstalledUrlSchemes = new List<string> { "http", "https" };
        public static readonly List<NSUrl> OpenedUrls = new List<NSUrl>();
        public static NSData RemoteNotificationsDeviceToken { get; set; }
        public static NSError RemoteNotificationsError { get; set; }

        // iOS gives every app a container of its own before it starts: its home, holding Documents and tmp.
        static UIApplication()
        {
            // Runs when the type is first used, even without Main, and makes a new folder each
            // time, so files saved under HOME do not outlast the process as they would in an iOS
            // container.
            var home = System.IO.Directory.CreateTempSubdirectory("ios-app-").FullName;
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "Documents"));
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, "tmp"));
            Environment.SetEnvironmentVariable("HOME", home);
        }

        public UIApplication() { }
        public UIApplication(IntPtr handle) : base(handle) { }

        public static UIApplication SharedApplication { get { return shared ?? (shared = new UIApplication()); } }

        public virtual UIApplicationDelegate Delegate { get; set; }
        public virtual UIWindow[] Windows { get { return windows.ToArray(); } }
        public virtual UIWindow KeyWindow { get { return windows.FirstOrDefault(o => o.IsKeyWindow); } }
        public virtual nint ApplicationIconBadgeNumber { get; set; }
        public virtual bool StatusBarHidden { get; set; }
        public double MinimumBackgroundFetchInterval { get; private set; } = BackgroundFetchIntervalNever;
        public UIUserNotificationSettings CurrentUserNotificationSettings { get; private set; }
        public UIRemoteNotificationType EnabledRemoteNotificationTypes { get; private set; }
        public virtual UILocalNotification[] ScheduledLocalNotifications { get { lock (scheduled) return scheduled.ToArray(); } }

        public virtual CGRect StatusBarFrame
        {
            // The bar height is fixed at 20 points whatever the screen, where iOS uses a height
            // that depends on the device.
            get { return StatusBarHidden ? CGRect.Empty : new CGRect(0, 0, UIScreen.MainScreen.Bounds.Width, 20); }
        }

        // Rotating the interface: the delegate and observers hear of it before and after.
        public virtual UIInterfaceOrientation StatusBarOrientation
        {
            get { return statusBarOrientation; }
            set
            {
                if (statusBarOrientation == value) return;
                var info = NSDictionary.FromObjectAndKey(NSObject.FromObject((int)value), StatusBarOrientationUserInfoKey);
                if (Delegate != null) Delegate.WillChangeStatusBarOrientation(this, value, 0.3);
                NSNotificationCenter.DefaultCenter.PostNotificationName(WillChangeStatusBarOrientationNotification, this, info);
                var old = statusBarOrientation;
                statusBarOrientation = value;
                NSNotificationCenter.DefaultCenter.PostNotificationName(DidChangeStatusBarOrientationNotification, this, NSDictionary.FromObjectAndKey(NSObject.FromObject((int)old), StatusBarOrientationUserInfoKey));
                NSNotificationCenter.DefaultCenter.PostNotificationName(DidChangeStatusBarFrameNotification, this, null);
            }
        }

        internal void AddWindow(UIWindow window) { if (!windows.Contains(window)) windows.Add(window); }

        public virtual void SetStatusBarHidden(bool hidden, UIStatusBarAnimation animation) { StatusBarHidden = hidden; }
        public virtual void SetMinimumBackgroundFetchInterval(double minimumBackgroundFetchInterval) { MinimumBackgroundFetchInterval = minimumBackgroundFetchInterval; }

        public virtual bool CanOpenUrl(NSUrl url) { return url != null && url.Scheme != null && InstalledUrlSchemes.Contains(url.Scheme); }

        public virtual bool OpenUrl(NSUrl url)
        {
            if (!CanOpenUrl(url)) return false;
            lock (OpenedUrls) OpenedUrls.Add(url);
            return true;
        }

        // What a tap does: the action method exported under the selector runs on the target.
        public virtual bool SendAction(Selector action, NSObject target, NSObject sender, UIEvent forEvent)
        {
            // A null target gives false, where UIKit would look along the responder chain; only a
            // method marked Export with exactly this selector is found, the first one reflection
            // lists.
            if (action == null || target == null) return false;
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttributes<ExportAttribute>(true).Any(a => a.Selector == action.Name));
            if (method == null) return false;
            var parameters = method.GetParameters();
            method.Invoke(target, parameters.Length == 0 ? null : parameters.Length == 1 ? new object[] { sender } : new object[] { sender, forEvent });
            return true;
        }

        public virtual void RegisterUserNotificationSettings(UIUserNotificationSettings notificationSettings)
        {
            CurrentUserNotificationSettings = notificationSettings;
            // Grants exactly the settings asked for, with no prompt to the user, who on iOS may
            // allow fewer.
            MainThread.BeginInvoke(() => { if (Delegate != null) Delegate.DidRegisterUserNotificationSettings(this, notificationSettings); });
        }

        public virtual void RegisterForRemoteNotificationTypes(UIRemoteNotificationType types)
        {
            // The types count as enabled at once, whether or not registration then succeeds.
            EnabledRemoteNotificationTypes = types;
            RegisterForRemoteNotifications();
        }

        // Apple's push service answers with the token set on the stand-in, else with the error set (by default the
        // simulator's "remote notifications are not supported").
        public virtual void RegisterForRemoteNotifications()
        {
            var token = RemoteNotificationsDeviceToken;
            var error = RemoteNotificationsError ?? new NSError(new NSString("NSCocoaErrorDomain"), 3010);
            MainThread.BeginInvoke(() =>
            {
                if (Delegate == null) return;
                if (token != null) Delegate.RegisteredForRemoteNotifications(this, token);
                else Delegate.FailedToRegisterForRemoteNotifications(this, error);
            });
        }

        public virtual void PresentLocalNotificationNow(UILocalNotification notification)
        {
            MainThread.BeginInvoke(() => { if (Delegate != null) Delegate.ReceivedLocalNotification(this, notification); });
        }

        // A scheduled notification is delivered at its fire date, unless it was cancelled by then.
        public virtual void ScheduleLocalNotification(UILocalNotification notification)
        {
            lock (scheduled) scheduled.Add(notification);
            var delay = notification.FireDate == null ? TimeSpan.Zero : (DateTime)notification.FireDate - DateTime.UtcNow;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                MainThread.BeginInvoke(() =>
                {
                    lock (scheduled)
                    {
                        if (!scheduled.Contains(notification)) return;
                        // A repeating notification stays scheduled, but the one-shot timer
                        // delivers it only once, where UIKit would deliver it again each interval.
                        if (notification.RepeatInterval == 0) scheduled.Remove(notification);
                    }
                    if (Delegate != null) Delegate.ReceivedLocalNotification(this, notification);
                });
            }, null, delay < TimeSpan.Zero ? TimeSpan.Zero : delay, Timeout.InfiniteTimeSpan);
        }

        public virtual void CancelLocalNotification(UILocalNotification notification) { lock (scheduled) scheduled.Remove(notification); }
        public virtual void CancelAllLocalNotifications() { lock (scheduled) scheduled.Clear(); }

        public static void Main(string[] args, string principalClassName, string delegateClassName)
        {
            // iOS loads the assemblies of the app bundle before the app starts.
            foreach (var file in System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (BadImageFormatException) { }

            shared = principalClassName == null ? new UIApplication() : (UIApplication)Activator.CreateInstance(FindClass(principalClassName));
            var app = shared;
            if (delegateClassName != null)
                app.Delegate = (UIApplicationDelegate)Activator.CreateInstance(FindClass(delegateClassName));

            using (var stop = new CancellationTokenSource())
            using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Cancel(); }))
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Cancel(); }))
            {
                MainThread.BeginInvoke(() =>
                {
                    var d = app.Delegate;
                    if (d == null) return;
                    d.WillFinishLaunching(app, LaunchOptions);
                    d.FinishedLaunching(app, LaunchOptions);
                    d.OnActivated(app);
                });
                MainThread.Run(stop.Token);
            }
            // Unlike UIKit's main function, which never returns, Main ends here after a stop
            // signal, with WillTerminate as the delegate's last call.
            if (app.Delegate != null) app.Delegate.WillTerminate(app);
        }

        private static Type FindClass(string name)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
                .FirstOrDefault(t => t.Name == name || t.FullName == name || t.GetCustomAttributes<RegisterAttribute>(false).Any(r => r.Name == name));
            if (type == null) throw new ArgumentException("No class named '" + name + "'.");
            return type;
        }
    }

    [Register("UIApplicationDelegate")]
    public class UIApplicationDelegate : UIResponder
    {
        public UIApplicationDelegate() { }
        public UIApplicationDelegate(NSObjectFlag t) : base(t) { }
        public UIApplicationDelegate(IntPtr handle) : base(handle) { }

        public virtual UIWindow Window { get; set; }

        public virtual bool WillFinishLaunching(UIApplication application, NSDictionary launchOptions) { return true; }
        public virtual bool FinishedLaunching(UIApplication application, NSDictionary launchOptions) { return true; }
        public virtual void OnActivated(UIApplication application) { }
        public virtual void OnResignActivation(UIApplication application) { }
        public virtual void DidEnterBackground(UIApplication application) { }
        public virtual void WillEnterForeground(UIApplication application) { }
        public virtual void WillTerminate(UIApplication application) { }
        public virtual void PerformFetch(UIApplication application, Action<UIBackgroundFetchResult> completionHandler) { completionHandler(UIBackgroundFetchResult.NoData); }
        public virtual void ReceivedLocalNotification(UIApplication application, UILocalNotification notification) { }
        public virtual void ReceivedRemoteNotification(UIApplication application, NSDictionary userInfo) { }
        public virtual void DidReceiveRemoteNotification(UIApplication application, NSDictionary userInfo, Action<UIBackgroundFetchResult> completionHandler) { ReceivedRemoteNotification(application, userInfo); completionHandler(UIBackgroundFetchResult.NoData); }
        public virtual void DidRegisterUserNotificationSettings(UIApplication application, UIUserNotificationSettings notificationSettings) { }
        public virtual void RegisteredForRemoteNotifications(UIApplication application, NSData deviceToken) { }
        public virtual void FailedToRegisterForRemoteNotifications(UIApplication application, NSError error) { }
        public virtual void WillChangeStatusBarOrientation(UIApplication application, UIInterfaceOrientation newStatusBarOrientation, double duration) { }
    }

    [Register("UILocalNotification")]
    public class UILocalNotification : NSObject
    {
        public const string DefaultSoundName = "UILocalNotificationDefaultSoundName";

        public virtual NSDate FireDate { get; set; }
        public virtual NSCalendarUnit RepeatInterval { get; set; }
        public virtual string AlertBody { get; set; }
        public virtual string AlertAction { get; set; }
        public virtual bool HasAction { get; set; } = true;
        public virtual string SoundName { get; set; }
        public virtual nint ApplicationIconBadgeNumber { get; set; }
        public virtual NSDictionary UserInfo { get; set; }
    }

    [Register("UIUserNotificationSettings")]
    public class UIUserNotificationSettings : NSObject
    {
        private UIUserNotificationSettings(UIUserNotificationType types, NSSet categories) { Types = types; Categories = categories; }

        public UIUserNotificationType Types { get; private set; }
        public NSSet Categories { get; private set; }

        public static UIUserNotificationSettings GetSettingsForTypes(UIUserNotificationType types, NSSet categories) { return new UIUserNotificationSettings(types, categories); }
    }
}

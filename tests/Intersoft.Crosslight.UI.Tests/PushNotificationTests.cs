/*
 * Checks the iOS push notification provider: device registration on iOS 8 and later and before it,
 * token delivery to the app's service and cache, registration errors, and parsing of remote
 * notification payloads received while running or at launch. The device token and system version
 * are static on UIApplication and UIDevice, so Dispose resets both after each test. The provider
 * is resolved afresh from the push service's container on every access, which lets a test swap in
 * RecordingProvider.
 */
using System.Collections.Generic;
using System.Linq;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Services.PushNotification;
using Intersoft.Crosslight.Services.PushNotification.iOS;
using Xunit;

namespace Intersoft.Crosslight.UI.Tests
{
    public class PushNotificationTests : System.IDisposable
    {
        /// <summary>
        /// 32 bytes valued 1 through 32; TokenText is the same bytes as lowercase hex, two digits
        /// per byte with no separators, the form the app's service and the cache receive.
        /// </summary>
        private static readonly NSData Token = NSData.FromArray(Enumerable.Range(1, 32).Select(i => (byte)i).ToArray());
        private const string TokenText = "0102030405060708090a0b0c0d0e0f101112131415161718191a1b1c1d1e1f20";

        public void Dispose()
        {
            UIApplication.RemoteNotificationsDeviceToken = null;
            UIDevice.CurrentDevice.SystemVersion = "9.0";
        }

        private static IPushNotificationProvider Provider
        {
            get { return ServiceProvider.GetService<IPushNotificationService>().Container.Resolve<IPushNotificationProvider>(); }
        }

        [Fact]
        public void TheDeviceRegistersAndItsTokenReachesTheAppAndIsCached()
        {
            TestApp.Launch();
            UIApplication.RemoteNotificationsDeviceToken = Token;

            Provider.RegisterDevice();
            MainThread.Drain();

            // On iOS 8 and later registration asks for alert, badge and sound user notification
            // settings.
            var settings = UIApplication.SharedApplication.CurrentUserNotificationSettings;
            Assert.Equal(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound, settings.Types);
            var token = Assert.Single(TestApp.Service.Tokens);
            Assert.Equal(TokenText, token.Token);
            Assert.Equal(OSKind.iOS, token.OperatingSystem);
            Assert.Equal(TokenText, DeviceTokenManager.GetDeviceToken());
        }

        [Fact]
        public void BeforeIOS8TheDeviceRegistersForRemoteNotificationTypes()
        {
            TestApp.Launch();
            UIApplication.RemoteNotificationsDeviceToken = Token;
            // Before iOS 8 the same three kinds are requested as remote notification types.
            UIDevice.CurrentDevice.SystemVersion = "7.1";

            Provider.RegisterDevice();
            MainThread.Drain();

            Assert.Equal(UIRemoteNotificationType.Alert | UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound, UIApplication.SharedApplication.EnabledRemoteNotificationTypes);
            Assert.Equal(TokenText, Assert.Single(TestApp.Service.Tokens).Token);
        }

        [Fact]
        public void AFailedRegistrationReachesTheAppsOwnProvider()
        {
            TestApp.Launch();
            // The token is left unset here, so registration fails; its error text reaches the
            // registered RecordingProvider and no token is sent to the app.
            ServiceProvider.GetService<IPushNotificationService>().Container.Register<IPushNotificationProvider, RecordingProvider>();
            // Errors is static, so it is cleared before registering.
            RecordingProvider.Errors.Clear();

            Provider.RegisterDevice();
            MainThread.Drain();

            Assert.Equal(new[] { "Error Domain=NSCocoaErrorDomain Code=3010 \"NSCocoaErrorDomain error 3010\"" }, RecordingProvider.Errors);
            Assert.Empty(TestApp.Service.Tokens);
        }

        [Fact]
        public void ARemoteNotificationIsParsedAndDispatchedWhileRunning()
        {
            var appDelegate = TestApp.Launch();

            // An alert given as a plain string becomes the Message with an empty Title, and keys
            // outside "aps" end up in UserInfo.
            appDelegate.DidReceiveRemoteNotification(UIApplication.SharedApplication, Payload(3), result => { });

            var notification = Assert.IsType<RemoteNotification>(Assert.Single(TestApp.Service.Notifications));
            Assert.Equal(NotificationType.Remote, notification.Type);
            Assert.Equal("", notification.Title);
            Assert.Equal("Hi", notification.Message);
            Assert.Equal("default", notification.SoundName);
            Assert.Equal(3, notification.BadgeNumber);
            Assert.Equal(new Dictionary<string, object> { { "orderId", "42" } }, notification.UserInfo);
        }

        [Fact]
        public void ARemoteNotificationThatLaunchedTheAppIsDispatchedAndClearsTheBadge()
        {
            UIApplication.SharedApplication.ApplicationIconBadgeNumber = 5;

            // The payload has no badge, which shows as BadgeNumber -1, and launching from it
            // clears the icon badge from 5 to 0.
            TestApp.Launch(NSDictionary.FromObjectAndKey(Payload(null), UIApplication.LaunchOptionsRemoteNotificationKey));

            Assert.Equal(-1, Assert.Single(TestApp.Service.Notifications).BadgeNumber);
            Assert.Equal(0, (int)UIApplication.SharedApplication.ApplicationIconBadgeNumber);
        }

        /// <summary>
        /// Builds a payload with alert and sound under "aps", an optional badge, and one custom key
        /// beside "aps".
        /// </summary>
        private static NSDictionary Payload(int? badge)
        {
            var aps = new NSMutableDictionary();
            aps.Add(new NSString("alert"), new NSString("Hi"));
            aps.Add(new NSString("sound"), new NSString("default"));
            if (badge != null)
                aps.Add(new NSString("badge"), new NSNumber(badge.Value));

            var payload = new NSMutableDictionary();
            payload.Add(new NSString("aps"), aps);
            payload.Add(new NSString("orderId"), new NSString("42"));
            return payload;
        }

        public class RecordingProvider : PushNotificationProvider
        {
            public static readonly List<string> Errors = new List<string>();

            /// <summary>
            /// Replaces the default provider so registration errors are recorded in the static
            /// Errors list.
            /// </summary>
            public override void OnRegistrationError(string errorMessage) { Errors.Add(errorMessage); }
        }
    }
}

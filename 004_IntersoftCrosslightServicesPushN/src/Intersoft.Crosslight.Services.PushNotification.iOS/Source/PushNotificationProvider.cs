using UIKit; 
using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.Services.PushNotification.iOS
{
    /// <summary>
    /// Defines an iOS specific push notification provider.
    /// </summary>
    public class PushNotificationProvider : IPushNotificationProvider
    {
        /// <summary>
        /// Registers the device for push notifications.
        /// </summary>
        public virtual void RegisterDevice()
        { 
            if (IsOS8()) 
            { 
                var settings = UIUserNotificationSettings.GetSettingsForTypes(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound, null);
                UIApplication.SharedApplication.RegisterUserNotificationSettings(settings);
                UIApplication.SharedApplication.RegisterForRemoteNotifications();
                return;
            }

            UIApplication.SharedApplication.RegisterForRemoteNotificationTypes(UIRemoteNotificationType.Alert | UIRemoteNotificationType.Badge | UIRemoteNotificationType.Sound);
        }

        /// <summary>
        /// Invoked upon successful registration for push notifications.
        /// </summary>
        /// <param name="deviceToken">The device token.</param>
        public virtual void OnRegistrationSuccess(DeviceToken deviceToken)
        {
            var application = ServiceProvider.GetService<IApplicationService>();

            if (application != null)
                application.OnDeviceTokenReceived(deviceToken);
        }

        /// <summary>
        /// Invoked upon failure to register for push notifications.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public virtual void OnRegistrationError(string errorMessage)
        {

        }

        private bool IsOS8()
        {
            return UIDevice.CurrentDevice.CheckSystemVersion(8, 0);
        }
    }
}

using System;
using System.Collections.Generic;
using Foundation;
using UIKit; 
using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.Services.PushNotification.iOS
{
    /// <summary>
    /// Defines a custom implementation of the iOS platform specific <see cref="IPushNotificationDelegate"/> implementation.
    /// </summary>
    public class PushNotificationDelegate : IPushNotificationDelegate
    {
        /// <summary>
        /// Invoked when a push notification registration has succeeded.
        /// </summary>
        /// <param name="application">The application instance.</param>
        /// <param name="deviceToken">The device token.</param>
        public virtual void OnDeviceTokenRegistrationSuccess(UIApplication application, NSData deviceToken)
        {
            // The token is saved to user defaults here, before the service lookup, so it is kept
            // even when no service or provider is available.
            string token = Intersoft.Crosslight.Services.PushNotification.iOS.DeviceTokenManager.GetDeviceToken(deviceToken);

            var service = ServiceProvider.GetService<IPushNotificationService>();

            // If either the service or the provider is missing, the registration result is dropped
            // without notice.
            if (service != null)
            {
                IPushNotificationProvider provider = service.Container.Resolve<IPushNotificationProvider>();

                if (provider != null)
                {
                    provider.OnRegistrationSuccess(new DeviceToken() { OperatingSystem = OSKind.iOS, Token = token });
                }
            }
        }

        /// <summary>
        /// Invoked when the push notification registration has failed.
        /// </summary>
        /// <param name="application">The application instance.</param>
        /// <param name="error">The <see cref="NSError"/> instance describing the failure cause.</param>
        public virtual void OnDeviceTokenRegistrationError(UIApplication application, NSError error)
        {
            var service = ServiceProvider.GetService<IPushNotificationService>();

            if (service != null)
            {
                IPushNotificationProvider provider = service.Container.Resolve<IPushNotificationProvider>();

                if (provider != null)
                {
                    provider.OnRegistrationError(error.Description);
                }
            }
        }
        
        /// <summary>
        /// Invoked upon reception of a push notification.
        /// </summary>
        /// <param name="application">The application instance.</param>
        /// <param name="userInfo">The data contained within the notification.</param>
        public virtual void OnNotificationReceived(UIApplication application, NSDictionary userInfo)
        {
            // Fields absent from the payload stay empty strings rather than null.
            string title = string.Empty, message = string.Empty, sound = string.Empty;

            // Badge
            int badge = -1;

            // Holds every top-level key except "aps", with each value flattened to its ToString
            // text.
            Dictionary<string, object> data = new Dictionary<string, object>();

            NSDictionary apsDictionary = userInfo.ObjectForKey(new NSString("aps")) as NSDictionary;

            if (apsDictionary != null)
            {
                NSObject alert = apsDictionary.ObjectForKey(new NSString("alert"));

                // "alert" may be a dictionary with "title" and "body", or a plain value that
                // becomes the message with no title.
                NSDictionary alertDictionary = alert as NSDictionary;

                if (alertDictionary != null)
                {
                    NSObject titleObj = alertDictionary.ObjectForKey(new NSString("title"));

                    if (titleObj != null)
                        title = titleObj.ToString();

                    NSObject bodyObj = alertDictionary.ObjectForKey(new NSString("body"));

                    if (bodyObj != null)
                        message = bodyObj.ToString();
                }
                else if (alert != null)
                    message = alert.ToString();

                NSObject soundObj = apsDictionary.ObjectForKey(new NSString("sound"));

                if (soundObj != null)
                    sound = soundObj.ToString();

                // A badge that is missing or not a number leaves the badge at -1, which marks it
                // as unset.
                NSNumber badgeObj = apsDictionary.ObjectForKey(new NSString("badge")) as NSNumber;

                if (badgeObj != null)
                    badge = badgeObj.Int32Value;
            }

            /* We want to iterate over the keys now */
            foreach (NSObject key in userInfo.Keys)
            {
                // Non-string keys are compared and stored by their ToString text.
                string keyString = key.ToString();

                /* Skip the "aps" key as it was handled above */
                if (keyString == "aps")
                    continue;

                /* Try to retrieve the object for our key */
                NSObject obj = userInfo.ObjectForKey(key);

                /* Check that we received a valid object...if we did, add it to our dictionary */
                if (obj != null)
                    data.Add(keyString, obj.ToString());
            }

            /* Let the managed side handle this new notification */
            var service = ServiceProvider.GetService<IApplicationService>();

            // Without an IApplicationService the notification is discarded.
            if (service != null)
                service.OnNotificationReceived(new RemoteNotification(title, message, data) { SoundName = sound, BadgeNumber = badge });
        }
    }
}

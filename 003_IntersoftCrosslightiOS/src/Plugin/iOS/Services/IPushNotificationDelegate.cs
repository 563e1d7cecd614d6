/*
 * Declares the callbacks a push notification handler receives: device token registration success
 * or failure, and each incoming notification payload.
 */
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IPushNotificationDelegate
    {
        void OnDeviceTokenRegistrationSuccess(UIApplication application, NSData deviceToken);
        void OnDeviceTokenRegistrationError(UIApplication application, NSError error);
        void OnNotificationReceived(UIApplication application, NSDictionary userInfo);
    }
}

using System;
using Foundation;

namespace Intersoft.Crosslight.Services.PushNotification.iOS
{
    /// <summary>
    /// Provides access to the device token in the app's sandbox.
    /// </summary>
    public class DeviceTokenManager
    {
        /// <summary>
        /// Gets the current device token.
        /// </summary>
        /// <param name="deviceToken">The device token.</param>
        /// <returns>The formatted device token.</returns>
        public static string GetDeviceToken(NSData deviceToken)
        {
            string deviceTokenStr = NSUserDefaults.StandardUserDefaults.StringForKey("deviceToken");
            string newDeviceTokenStr;

            // Produces two lowercase hex characters per byte with no separators; for example,
            // bytes 0xAB, 0x01 become "AB-01" and then "ab01".
            newDeviceTokenStr = BitConverter.ToString(deviceToken.ToArray()).Replace("-", "").ToLowerInvariant();

            // A missing stored value is null and never equal here, so the first call always stores
            // the token. Later calls write only when the token has changed.
            if (newDeviceTokenStr.Equals(deviceTokenStr))
                return deviceTokenStr;
            else
                NSUserDefaults.StandardUserDefaults.SetString(newDeviceTokenStr, "deviceToken");

            return newDeviceTokenStr;
        }

        /// <summary>
        /// Gets the current device token.
        /// </summary>
        /// <returns>The device token.</returns>
        public static string GetDeviceToken()
        { 
            // Returns null until a token has been stored by the overload that takes NSData.
            return NSUserDefaults.StandardUserDefaults.StringForKey("deviceToken");
        } 
    }
}

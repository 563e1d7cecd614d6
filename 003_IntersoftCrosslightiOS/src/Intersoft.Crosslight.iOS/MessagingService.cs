/*
 * Hands SMS composition to the system by opening an sms: URL, and reports support only when the
 * shared application can open that scheme.
 */
using System;
using Foundation;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS
{
	public class MessagingService : IOSMobileComponentServiceBase, IMessagingService
    {
        public override bool IsSupported()
        {
            return UIApplication.SharedApplication.CanOpenUrl(NSUrl.FromString("sms:"));
        }

        public void SendMessage(string phoneNumber)
        {
            // A null number becomes an empty string, and the number is percent-escaped before it
            // is joined to the scheme.
            var url = NSUrl.FromString("sms:" + Uri.EscapeDataString(phoneNumber ?? string.Empty));
            UIApplication.SharedApplication.OpenUrl(url);
        }
    }
}

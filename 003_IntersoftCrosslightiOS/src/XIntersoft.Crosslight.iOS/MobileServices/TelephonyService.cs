/*
 * Starts phone calls by opening tel: URLs, limited to devices whose kind the application service
 * reports as Mobile.
 */
using Foundation;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
	public class TelephonyService : IOSMobileComponentServiceBase, ITelephonyService
    {
        public override bool IsSupported()
        {
			return (GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Mobile &&
				UIApplication.SharedApplication.CanOpenUrl(NSUrl.FromString("tel:")));
        }

        public void Call(string phoneNumber)
        {
			// On non-mobile devices the call is silently skipped; unlike IsSupported, this method
			// does not check whether tel: can be opened.
			if (GetService<IApplicationService>().GetContext().Device.Kind == DeviceKind.Mobile)
			{
                var url = NSUrl.FromString("tel:" + System.Uri.EscapeDataString(phoneNumber));
				UIApplication.SharedApplication.OpenUrl(url);
			}
        }
    }
}

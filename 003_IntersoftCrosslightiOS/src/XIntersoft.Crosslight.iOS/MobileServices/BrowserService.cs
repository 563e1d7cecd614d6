/*
 * Reports browser support as always available, and navigates by passing the URL to the system
 * through UIApplication.OpenUrl.
 */
using Foundation;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
	public class BrowserService : IOSMobileComponentServiceBase, IBrowserService
    {
        public override bool IsSupported()
        {
            return true;
        }

        public void Navigate(string url)
        {
            UIApplication.SharedApplication.OpenUrl(NSUrl.FromString(url));
        }
    }
}

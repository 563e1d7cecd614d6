/*
 * Extension methods that classify the current interface orientation. The value is read from the
 * shared application's status bar, and both the landscape and portrait checks go through
 * GetOrientation.
 */
using UIKit;


namespace Intersoft.Crosslight.iOS
{
    public static class UIDeviceExtensions
    {
        public static bool IsLandscapeOrientation(this UIDevice device)
        {
            // An unknown orientation matches neither this check nor the portrait check.
            return device.GetOrientation() == UIInterfaceOrientation.LandscapeLeft ||
                device.GetOrientation() == UIInterfaceOrientation.LandscapeRight;
        }

        public static bool IsPortraitOrientation(this UIDevice device)
        {
            return device.GetOrientation() == UIInterfaceOrientation.Portrait ||
                device.GetOrientation() == UIInterfaceOrientation.PortraitUpsideDown;
        }

        /// <summary>
        /// The device argument is unused, so every UIDevice instance returns the same
        /// application-wide value.
        /// </summary>
        public static UIInterfaceOrientation GetOrientation(this UIDevice device)
        {
            return UIApplication.SharedApplication.StatusBarOrientation;
        }
    }
}

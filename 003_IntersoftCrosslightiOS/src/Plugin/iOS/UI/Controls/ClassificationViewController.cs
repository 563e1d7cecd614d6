/*
 * Declares one callback, invoked with the view controller a tab bar selects.
 */
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using UIKit;
using Foundation;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
    public interface ITabBarController
    {
        void OnViewControllerSelected(UIViewController viewController);
    }
}

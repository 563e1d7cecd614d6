/*
 * A transitioning delegate that only holds a callback taking presenter settings; nothing here
 * invokes it.
 */
using System;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    internal class ContentPresentationControllerDelegate : UIViewControllerTransitioningDelegate
    {
        internal Action<IContentPresenterSettings> BeforePresented { get; set; }
    }
}

// Stand-in for Apple's Social composer (SLComposeViewController): it keeps the post's text and images for the service.
using System.Collections.Generic;
using UIKit;

namespace Social
{
    public enum SLServiceKind
    {
        Facebook, Twitter, SinaWeibo, TencentWeibo, LinkedIn,
    }

    public class SLComposeViewController : UIViewController
    {
        private readonly List<UIImage> images = new List<UIImage>();

        private SLComposeViewController(SLServiceKind serviceKind) { ServiceKind = serviceKind; }

        public SLServiceKind ServiceKind { get; private set; }
        public string InitialText { get; private set; }
        public UIImage[] Images { get { return images.ToArray(); } }

        public static SLComposeViewController FromService(SLServiceKind serviceKind) { return new SLComposeViewController(serviceKind); }

        /// <summary>
        /// Always accepts the text; Social returns false once the sheet is shown or the text does
        /// not fit.
        /// </summary>
        public bool SetInitialText(string text) { InitialText = text; return true; }
        public bool AddImage(UIImage image) { if (image == null) return false; images.Add(image); return true; }
    }
}

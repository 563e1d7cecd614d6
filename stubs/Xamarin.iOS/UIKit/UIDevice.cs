// Stand-in for Apple's UIKit device, screen and keyboard (UIDevice, UIScreen, UIKeyboard): they answer from
// settable state (system version, idiom, orientation, screen size); the keyboard posts its notifications when a
// text input becomes or stops being the first responder.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    [Register("UIDevice")]
    public class UIDevice : NSObject
    {
        public static readonly NSString OrientationDidChangeNotification = new NSString("UIDeviceOrientationDidChangeNotification");

        private UIDeviceOrientation orientation = UIDeviceOrientation.Portrait;

        public static UIDevice CurrentDevice { get; } = new UIDevice();

        public string SystemVersion { get; set; } = "9.0";
        public string Model { get; set; } = "iPhone";
        public string Name { get; set; } = "iPhone Simulator";
        public UIUserInterfaceIdiom UserInterfaceIdiom { get; set; } = UIUserInterfaceIdiom.Phone;
        public bool GeneratesDeviceOrientationNotifications { get; private set; }

        public UIDeviceOrientation Orientation
        {
            get { return orientation; }
            set
            {
                if (orientation == value) return;
                orientation = value;
                // The notification goes out on every change here, whether or not generation was
                // begun. UIKit posts it only between BeginGeneratingDeviceOrientationNotifications
                // and EndGeneratingDeviceOrientationNotifications, and its orientation cannot be
                // set from code.
                NSNotificationCenter.DefaultCenter.PostNotificationName(OrientationDidChangeNotification, this, null);
            }
        }

        public bool CheckSystemVersion(int major, int minor)
        {
            Version version;
            return Version.TryParse(SystemVersion.Contains(".") ? SystemVersion : SystemVersion + ".0", out version) && version >= new Version(major, minor);
        }

        public void BeginGeneratingDeviceOrientationNotifications() { GeneratesDeviceOrientationNotifications = true; }
        public void EndGeneratingDeviceOrientationNotifications() { GeneratesDeviceOrientationNotifications = false; }
    }

    [Register("UIScreen")]
    public class UIScreen : NSObject
    {
        public static UIScreen MainScreen { get; } = new UIScreen();

        public CGRect Bounds { get; set; } = new CGRect(0, 0, 320, 568);
        public nfloat Scale { get; set; } = 2;
        public CGRect ApplicationFrame
        {
            get
            {
                var bar = UIApplication.SharedApplication.StatusBarFrame.Height;
                return new CGRect(0, bar, Bounds.Width, Bounds.Height - bar);
            }
        }
    }

    public static class UIKeyboard
    {
        public static readonly NSString WillShowNotification = new NSString("UIKeyboardWillShowNotification");
        public static readonly NSString DidShowNotification = new NSString("UIKeyboardDidShowNotification");
        public static readonly NSString WillHideNotification = new NSString("UIKeyboardWillHideNotification");
        public static readonly NSString DidHideNotification = new NSString("UIKeyboardDidHideNotification");
        public static readonly NSString WillChangeFrameNotification = new NSString("UIKeyboardWillChangeFrameNotification");
        public static readonly NSString DidChangeFrameNotification = new NSString("UIKeyboardDidChangeFrameNotification");
        public static readonly NSString FrameBeginUserInfoKey = new NSString("UIKeyboardFrameBeginUserInfoKey");
        public static readonly NSString FrameEndUserInfoKey = new NSString("UIKeyboardFrameEndUserInfoKey");
        public static readonly NSString AnimationDurationUserInfoKey = new NSString("UIKeyboardAnimationDurationUserInfoKey");
        public static readonly NSString AnimationCurveUserInfoKey = new NSString("UIKeyboardAnimationCurveUserInfoKey");

        // The height of the keyboard the simulated device shows.
        public static nfloat Height { get; set; } = 216;
        public static bool Visible { get; private set; }

        public static CGRect FrameBeginFromNotification(NSNotification n) { return Rect(n, FrameBeginUserInfoKey); }
        public static CGRect FrameEndFromNotification(NSNotification n) { return Rect(n, FrameEndUserInfoKey); }
        public static double AnimationDurationFromNotification(NSNotification n) { var v = Value(n, AnimationDurationUserInfoKey); return v != null ? Convert.ToDouble(v.ToString(), System.Globalization.CultureInfo.InvariantCulture) : 0; }
        public static nuint AnimationCurveFromNotification(NSNotification n) { var v = Value(n, AnimationCurveUserInfoKey); return v != null ? (nuint)ulong.Parse(v.ToString()) : 0; }

        private static NSObject Value(NSNotification n, NSString key) { return n.UserInfo != null ? n.UserInfo[key] : null; }
        private static CGRect Rect(NSNotification n, NSString key) { var v = Value(n, key) as NSObjectValue; return v != null && v.Value is CGRect ? (CGRect)v.Value : CGRect.Empty; }

        internal static void Show() { if (!Visible) Post(true); }
        internal static void Hide() { if (Visible && !UIResponder.Switching) Post(false); }

        private static void Post(bool show)
        {
            var screen = UIScreen.MainScreen.Bounds;
            var shown = new CGRect(0, screen.Height - Height, screen.Width, Height);
            var hidden = new CGRect(0, screen.Height, screen.Width, Height);
            var info = NSDictionary.FromObjectsAndKeys(
                new NSObject[] { new NSObjectValue(show ? hidden : shown), new NSObjectValue(show ? shown : hidden), NSObject.FromObject(0.25), NSObject.FromObject((int)UIViewAnimationCurve.EaseInOut) },
                new NSObject[] { FrameBeginUserInfoKey, FrameEndUserInfoKey, AnimationDurationUserInfoKey, AnimationCurveUserInfoKey });
            var center = NSNotificationCenter.DefaultCenter;
            center.PostNotificationName(show ? WillShowNotification : WillHideNotification, null, info);
            center.PostNotificationName(WillChangeFrameNotification, null, info);
            Visible = show;
            center.PostNotificationName(show ? DidShowNotification : DidHideNotification, null, info);
            center.PostNotificationName(DidChangeFrameNotification, null, info);
        }
    }
}

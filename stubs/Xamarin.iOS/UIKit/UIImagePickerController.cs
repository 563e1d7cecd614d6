// Stand-in for Apple's UIKit image picker (UIImagePickerController) and share sheet (UIActivityViewController).
// There is no camera or photo library: the sources a caller made available are the available ones, and once
// shown the picker hands over what a caller set as the next pick, or cancels when nothing was set.
using System;
using System.Collections.Generic;
using Foundation;

namespace UIKit
{
    public enum UIImagePickerControllerSourceType : long { PhotoLibrary, Camera, SavedPhotosAlbum }

    public class UIImagePickerMediaPickedEventArgs : EventArgs
    {
        public UIImage OriginalImage { get; set; }
        public UIImage EditedImage { get; set; }
        public NSUrl MediaUrl { get; set; }
    }

    [Register("UIImagePickerController")]
    public class UIImagePickerController : UINavigationController
    {
        public static readonly HashSet<UIImagePickerControllerSourceType> AvailableSourceTypes = new HashSet<UIImagePickerControllerSourceType>();

        /// <summary>
        /// What the user picks in the next picker shown; null makes the user cancel. It is used once.
        /// </summary>
        public static UIImagePickerMediaPickedEventArgs NextPick { get; set; }

        public virtual UIImagePickerControllerSourceType SourceType { get; set; }
        public virtual string[] MediaTypes { get; set; }
        public virtual bool AllowsEditing { get; set; }

        public event EventHandler<UIImagePickerMediaPickedEventArgs> FinishedPickingMedia;
        public event EventHandler Canceled;

        public static bool IsSourceTypeAvailable(UIImagePickerControllerSourceType sourceType) { return AvailableSourceTypes.Contains(sourceType); }

        public override void ViewDidAppear(bool animated)
        {
            base.ViewDidAppear(animated);
            var pick = IsSourceTypeAvailable(SourceType) ? NextPick : null;
            NextPick = null;
            BeginInvokeOnMainThread(() =>
            {
                if (pick != null && FinishedPickingMedia != null) FinishedPickingMedia(this, pick);
                else if (pick == null && Canceled != null) Canceled(this, EventArgs.Empty);
            });
        }
    }

    public static class UIActivityType
    {
        public static readonly NSString AssignToContact = new NSString("com.apple.UIKit.activity.AssignToContact");
        public static readonly NSString CopyToPasteboard = new NSString("com.apple.UIKit.activity.CopyToPasteboard");
        public static readonly NSString Mail = new NSString("com.apple.UIKit.activity.Mail");
        public static readonly NSString Message = new NSString("com.apple.UIKit.activity.Message");
        public static readonly NSString PostToFacebook = new NSString("com.apple.UIKit.activity.PostToFacebook");
        public static readonly NSString PostToTwitter = new NSString("com.apple.UIKit.activity.PostToTwitter");
        public static readonly NSString PostToWeibo = new NSString("com.apple.UIKit.activity.PostToWeibo");
        public static readonly NSString Print = new NSString("com.apple.UIKit.activity.Print");
        public static readonly NSString SaveToCameraRoll = new NSString("com.apple.UIKit.activity.SaveToCameraRoll");
    }

    public class UIActivity : NSObject
    {
    }

    [Register("UIActivityViewController")]
    public class UIActivityViewController : UIViewController
    {
        public UIActivityViewController(NSObject[] activityItems, UIActivity[] applicationActivities) { ActivityItems = activityItems; }

        public NSObject[] ActivityItems { get; private set; }

        public virtual NSString[] ExcludedActivityTypes { get; set; }
    }
}

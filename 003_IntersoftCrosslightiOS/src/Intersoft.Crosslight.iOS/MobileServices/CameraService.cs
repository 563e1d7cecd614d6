/*
 * Opens the system image picker on the camera or on the photo library and hands the pick to a
 * callback. Both services choose the presenting controller from
 * CommandManager.LastCommandInitiator, falling back to their owner. Both then use MediaPicker,
 * which builds the picker, dismisses it on either outcome and turns the result into a
 * MediaPickerResult. ReachabilityService adds nothing to its base.
 */
using System;
using CoreGraphics;
using UIKit;
using Intersoft.Crosslight.Mobile;

namespace Intersoft.Crosslight.iOS.MobileServices
{
    /// <summary>
    /// Takes a photo or a movie with the device camera through the image picker.
    /// </summary>
    public class CameraService : IOSMobileComponentServiceBase, ICameraService
    {
        public override bool IsSupported()
        {
            return UIImagePickerController.IsSourceTypeAvailable(UIImagePickerControllerSourceType.Camera);
        }

        public void Capture(CameraCaptureMode mode, Action<MediaPickerResult> resultCallback)
        {
            // The mode-only overload wraps the mode in default settings, so both overloads take
            // the same path.
            Capture(new CameraCaptureSettings { CaptureMode = mode }, resultCallback);
        }

        public void Capture(CameraCaptureSettings settings, Action<MediaPickerResult> resultCallback)
        {
            // LastCommandInitiator is read when this call runs, so it must already be set for the
            // picker to show from the tapped view. DispatchViewController then climbs to the
            // topmost presented controller.
            MediaPicker.Show(DispatchViewController(CommandManager.LastCommandInitiator ?? Owner), UIImagePickerControllerSourceType.Camera,
                settings.MediaType, settings.AllowEditing, settings.GetImageSettings(), resultCallback);
        }
    }

    /// <summary>
    /// Picks a photo or a movie from the photo library through the image picker.
    /// </summary>
    public class MediaLibraryService : IOSMobileComponentServiceBase, IMediaLibraryService
    {
        public override bool IsSupported()
        {
            return UIImagePickerController.IsSourceTypeAvailable(UIImagePickerControllerSourceType.PhotoLibrary);
        }

        public void ShowPicker(MediaLibrarySettings settings, Action<MediaPickerResult> resultCallback)
        {
            MediaPicker.Show(DispatchViewController(CommandManager.LastCommandInitiator ?? Owner), UIImagePickerControllerSourceType.PhotoLibrary,
                settings.MediaType, settings.AllowEditing, settings.GetImageSettings(), resultCallback);
        }
    }

    internal static class MediaPicker
    {
        /// <summary>
        /// Presents the image picker and hands the picked photo (with its thumbnail), the movie URL or the
        /// cancellation to the callback.
        /// </summary>
        internal static void Show(UIViewController presenter, UIImagePickerControllerSourceType sourceType, CameraMediaType mediaType,
            bool allowEditing, ImagePickerSettings imageSettings, Action<MediaPickerResult> resultCallback)
        {
            // Each picker offers a single media type: movies when the settings ask for them,
            // images otherwise.
            var picker = new UIImagePickerController
            {
                SourceType = sourceType,
                MediaTypes = new[] { mediaType == CameraMediaType.Movie ? "public.movie" : "public.image" },
                AllowsEditing = allowEditing
            };

            picker.FinishedPickingMedia += (sender, e) =>
            {
                picker.DismissViewController(true, null);

                // A movie pick arrives as a file URL, so only its string is passed on, with no
                // image bytes or thumbnail.
                if (e.MediaUrl != null)
                {
                    resultCallback(new MediaPickerResult(e.MediaUrl.AbsoluteString));
                    return;
                }

                // The edited crop is used only when the settings ask for it and the picker
                // actually produced one; otherwise the original photo is used.
                var image = imageSettings.UseEditedImage && e.EditedImage != null ? e.EditedImage : e.OriginalImage;
                var thumbnail = image.Scale(new CGSize(imageSettings.ThumbnailWidth, imageSettings.ThumbnailHeight));

                // Both the full image and the thumbnail are encoded as PNG bytes.
                resultCallback(new MediaPickerResult(image.AsPNG().ToArray(), thumbnail.AsPNG().ToArray()));
            };

            picker.Canceled += (sender, e) =>
            {
                picker.DismissViewController(true, null);
                // Cancelling still reaches the callback, as a result flagged cancelled.
                resultCallback(new MediaPickerResult(true));
            };

            presenter.PresentViewController(picker, true, null);
        }
    }
}

namespace Intersoft.Crosslight.iOS.MobileServices
{
    /// <summary>
    /// The network reachability service of the device.
    /// </summary>
    public class ReachabilityService : IOSMobileComponentServiceBase, IReachabilityService
    {
    }
}

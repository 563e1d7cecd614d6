/*
 * Declares device contracts for telephony, sharing, local notifications and reachability, each
 * deriving from IMobileComponentService. It also declares enums for camera capture and file
 * writing, and a plain data class describing a file in local storage. The interfaces carry no code
 * of their own, and MobileService reaches their implementations through ServiceProvider.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Mobile
{
    public interface ITelephonyService : IMobileComponentService
    {
        void Call(string phoneNumber);
    }

    public interface ISocialService : IMobileComponentService
    {
        void ShowShareOptions(string text, object[] additionalData, ShareActivityType activityType);

        void PostToFacebook(string text, byte[] image, IEnumerable<byte[]> additionalImages);

        void PostToTwitter(string text, byte[] image, IEnumerable<byte[]> additionalImages);
    }

    public interface INotificationService : IMobileComponentService
    {
        void ScheduleLocalNotification(string message, string title);

        /// <summary>
        /// Overload for a notification built in full, next to the message-and-title shortcut above.
        /// </summary>
        void ScheduleLocalNotification(LocalNotification notification);

        /// <summary>
        /// A notification is identified by a Guid, so cancelling needs the identifier of the
        /// scheduled notification.
        /// </summary>
        void CancelLocalNotification(Guid notificationIdentifier);

        void CancelAllLocalNotifications();
    }

    /// <summary>
    /// Declares nothing beyond IMobileComponentService, such as the SetOwner that MobileService
    /// calls on every component service.
    /// </summary>
    public interface IReachabilityService : IMobileComponentService
    {
    }

    public enum CameraCaptureMode
    {
        Photo,
        Video
    }

    public enum CameraDeviceKind
    {
        Rear,
        Front
    }

    public enum CameraFlashMode
    {
        Auto,
        On,
        Off
    }

    public enum CameraMediaType
    {
        Photo,
        Movie
    }

    public enum FileWriteMode
    {
        Overwrite,
        Append
    }

    /// <summary>
    /// Describes a file of the local storage.
    /// </summary>
    public class LocalFileInfo
    {
        public string Name { get; set; }

        public string FullName { get; set; }

        public string Extension { get; set; }

        public long Length { get; set; }

        public LocalFolderKind FolderKind { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime LastAccessTime { get; set; }

        public DateTime LastWriteTime { get; set; }
    }
}

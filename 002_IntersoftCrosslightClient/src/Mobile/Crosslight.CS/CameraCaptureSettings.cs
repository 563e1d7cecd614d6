namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// Represents the settings for the camera capture request.
    /// </summary>
    public class CameraCaptureSettings
    {
        /// <summary>
        /// Gets or sets the value indicating purpose of the capture request.
        /// </summary>
        public CameraCaptureMode CaptureMode { get; set; }

        /// <summary>
        /// Gets or sets the media type to be captured by the user.
        /// </summary>
        public CameraMediaType MediaType { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the preferred camera to be used.
        /// </summary>
        public CameraDeviceKind DeviceKind { get; set; }

        /// <summary>
        /// Gets or sets the flash mode to use when the camera is activated. Typically, you use this property to set the flash to automatic.
        /// This flash settings may be ignored by the device.
        /// </summary>
        public CameraFlashMode FlashMode { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the editing of the captured image can be handled by the user interface when the capture request is done.
        /// This will only be taken into consideration if the request is used to capture images.
        /// </summary>
        public bool AllowEditing { get; set; }

        /// <summary>
        /// Gets or sets the image result mode.
        /// </summary>
        public ImageResultMode ImageResultMode { get; set; }

        /// <summary>
        /// Gets or sets the maximum allowed width for the thumbnail, if it is to be generated for images.
        /// </summary>
        public int ThumbnailWidth { get; set; }

        /// <summary>
        /// Gets or sets the maximum allowed height for the thumbnail, if it is to be generated for images.
        /// </summary>
        public int ThumbnailHeight { get; set; }

        /// <summary>
        /// Creates a <see cref="Intersoft.Crosslight.Mobile.ImagePickerSettings"/> instance from the current instance.
        /// </summary>
        /// <returns></returns>
        public ImagePickerSettings GetImageSettings()
        {
            ImagePickerSettings settings = new ImagePickerSettings()
            {
                ImageResultMode = this.ImageResultMode,
                UseEditedImage = this.AllowEditing,
                ThumbnailWidth = this.ThumbnailWidth == 0 ? 120 : this.ThumbnailWidth,
                ThumbnailHeight = this.ThumbnailHeight == 0 ? 120 : this.ThumbnailHeight
            };

            return settings;
        }
    }
}

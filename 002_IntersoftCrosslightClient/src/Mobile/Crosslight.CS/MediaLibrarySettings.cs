namespace Intersoft.Crosslight.Mobile
{
    /// <summary>
    /// Represents the settings for the media library request.
    /// </summary>
    public class MediaLibrarySettings
    {
        /// <summary>
        /// Gets or sets the value indicating source of the media library request.
        /// </summary>
        public MediaLibraryType Source { get; set; }

        /// <summary>
        /// Gets or sets the media type to be picked by the user. Only valid if the Source is set to Device.
        /// </summary>
        public CameraMediaType MediaType { get; set; }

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
        /// Gets or sets the value indicating whether the editing of the picked image can be handled by the user interface when the request is done. 
        /// This will only be taken into consideration if the request is used to pick images.
        /// </summary>
        public bool AllowEditing { get; set; }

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

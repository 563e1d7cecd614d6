using System;

namespace Intersoft.Crosslight.Forms
{
    /// <summary>
    /// signifies that the related member should be displayed in an image editor.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Property
        | AttributeTargets.Field, AllowMultiple = false)]
    public class ImageAttribute : ContentControlAttribute
    {
        /// <summary>
        /// Ininitializes a new instance of the ImageAttribute class.
        /// </summary>
        public ImageAttribute()
        {
            EditCaption = "edit";
            AddCaption = "add photo";
        }

        /// <summary>
        /// Gets or sets string value indicating a path of an image file.
        /// </summary>
        public string Placeholder { get; set; }

        /// <summary>
        /// Gets or sets string value indicating a path of an image resource to be used as a frame of the control.
        /// </summary>
        public string Frame { get; set; }

        /// <summary>
        /// Gets or sets float value indicating the inset values from control's bounds for drawing the frame resource.
        /// </summary>
        public float FramePadding { get; set; }
        
        /// <summary>
        /// Gets or sets float value indicating the inset values from control's frame bounds for drawing the ontop shadow.
        /// </summary>
        public float FrameShadowHeight { get; set; }

        /// <summary>
        /// Gets or sets the string value indicating the hint text to be displayed in the control when the image is displayed/editable.
        /// </summary>
        public string EditCaption { get; set; }

        /// <summary>
        /// Gets or sets the localizable string key indicating the hint text to be displayed in the control when the image is displayed/editable.
        /// </summary>
        public string EditCaptionKey { get; set; }

        /// <summary>
        /// Gets or sets the string value indicating the hint text to be displayed in the control when the image is not set/editable.
        /// </summary>
        public string AddCaption { get; set; }

        /// <summary>
        /// Gets or sets the localizable string key indicating the hint text to be displayed in the control when the image is not set/editable.
        /// </summary>
        public string AddCaptionKey { get; set; }

        /// <summary>
        /// Gets or sets the boolean value indicating if the image should be displayed in a circle mask.
        /// </summary>
        public bool UseCircleMask { get; set; }

        /// <summary>
        /// Gets or sets the ImageScaleMode value indicating how to the image's scaling mode in the available area.
        /// </summary>
        public ImageScaleMode ScaleMode { get; set; }
    }
}

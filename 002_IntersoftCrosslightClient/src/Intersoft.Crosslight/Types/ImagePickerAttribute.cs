/*
 * Marks a property or field as an image picker field, at most once per member. It holds whether
 * editing is allowed, the names of the commands for activation and for the picked result, and the
 * thumbnail settings. The constructor enables editing and thumbnail results, sets a 120 by 120
 * thumbnail size and selects the Thumbnail result mode. A bare usage therefore starts with those
 * values.
 */
using System;

namespace Intersoft.Crosslight.Forms
{
    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ImagePickerAttribute : Attribute
    {
        #region Private members

        private bool allowEditing;
        /// <summary>
        /// Command names are stored as strings, and nothing here checks that they refer to
        /// anything.
        /// </summary>
        private string activateCommand;
        private string pickerResultCommand;
        private bool useThumbnailResult;
        /// <summary>
        /// Sizes are plain ints with no bounds check; zero or negative values pass through
        /// unchanged.
        /// </summary>
        private int thumbnailWidth;
        private int thumbnailHeight;
        private ImageResultMode imageResultMode;

        #endregion

        #region Consturctors

        public ImagePickerAttribute()
        {
            // UseThumbnailResult and ImageResultMode are set independently, so a usage that
            // changes one leaves the other at its default.
            UseThumbnailResult = true;
            ThumbnailWidth = 120;
            ThumbnailHeight = 120;
            ImageResultMode = ImageResultMode.Thumbnail;
            AllowEditing = true;
        }

        #endregion

        #region Public properties

        public bool AllowEditing
        {
            get { return this.allowEditing; }
            set { this.allowEditing = value; }
        }

        public string ActivateCommand
        {
            get { return this.activateCommand; }
            set { this.activateCommand = value; }
        }

        public string PickerResultCommand
        {
            get { return this.pickerResultCommand; }
            set { this.pickerResultCommand = value; }
        }

        public bool UseThumbnailResult
        {
            get { return this.useThumbnailResult; }
            set { this.useThumbnailResult = value; }
        }

        public int ThumbnailWidth
        {
            get { return this.thumbnailWidth; }
            set { this.thumbnailWidth = value; }
        }

        public int ThumbnailHeight
        {
            get { return this.thumbnailHeight; }
            set { this.thumbnailHeight = value; }
        }

        public ImageResultMode ImageResultMode
        {
            get { return this.imageResultMode; }
            set { this.imageResultMode = value; }
        }

        #endregion
    }
}

/*
 * Extends the basic image loader options with per-request controls: two force-load flags, nullable
 * cache-expiry and modified dates, and a target scaled size. It uses the base constructor, so
 * caching to memory and to disk starts enabled.
 */
using System;

namespace Intersoft.Crosslight
{
    public class ImageLoaderSettings : BasicImageLoaderSettings
    {
        #region Private members

        private bool forceLoad;
        private bool forceLoadDiskCache;
        /// <summary>
        /// Null means no date was given, which is distinct from any actual DateTime value.
        /// </summary>
        private DateTime? cacheExpireDate;
        private DateTime? modifiedDate;
        /// <summary>
        /// Both scaled dimensions default to 0 and are stored without checks, so zero or negative
        /// values pass through to whatever reads them.
        /// </summary>
        private float scaledImageWidth;
        private float scaledImageHeight;

        #endregion

        #region Public properties

        public bool ForceLoad
        {
            get { return this.forceLoad; }
            set { this.forceLoad = value; }
        }

        public bool ForceLoadDiskCache
        {
            get { return this.forceLoadDiskCache; }
            set { this.forceLoadDiskCache = value; }
        }

        public DateTime? CacheExpireDate 
        {
            get { return this.cacheExpireDate; }
            set { this.cacheExpireDate = value; }
        }

        public DateTime? ModifiedDate
        {
            get { return this.modifiedDate; }
            set { this.modifiedDate = value; }
        }

        public float ScaledImageWidth
        {
            get { return this.scaledImageWidth; }
            set { this.scaledImageWidth = value; }
        }

        public float ScaledImageHeight
        {
            get { return this.scaledImageHeight; }
            set { this.scaledImageHeight = value; }
        }

        #endregion
    }
}

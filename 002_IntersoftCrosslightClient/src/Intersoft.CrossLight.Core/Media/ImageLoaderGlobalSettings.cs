/*
 * Exposes cache size limits through the resource cache settings interface as two mutable integers
 * with no range checks.
 */
namespace Intersoft.Crosslight
{
    public class ImageLoaderGlobalSettings : IResourceCacheSettings
    {
        #region Private members

        private int maxDiskCacheSize;
        private int maxMemoryCacheSize;

        #endregion

        #region Constructor

        /// <summary>
        /// The default disk limit is twice the memory limit, 80 versus 40. Any value, including
        /// zero or a negative number, is stored as given.
        /// </summary>
        public ImageLoaderGlobalSettings()
        {
            MaxDiskCacheSize = 80;
            MaxMemoryCacheSize = 40;
        }

        #endregion

        #region Public members

        public int MaxDiskCacheSize
        {
            get { return this.maxDiskCacheSize; }
            set { this.maxDiskCacheSize = value; }
        }

        public int MaxMemoryCacheSize
        {
            get { return this.maxMemoryCacheSize; }
            set { this.maxMemoryCacheSize = value; }
        }

        #endregion
    }
}

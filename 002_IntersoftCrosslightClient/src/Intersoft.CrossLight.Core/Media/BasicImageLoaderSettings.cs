/*
 * Holds per-image loading options as plain read-write properties with no validation. A new
 * instance caches to both memory and disk. Animation stays off and the expiration policy keeps its
 * enum default until set.
 */
namespace Intersoft.Crosslight
{
    public class BasicImageLoaderSettings
    {
        #region Private members

        private bool animateOnLoad;
        private bool cacheToMemory;
        private bool cacheToDisk;
        private CacheExpirationPolicy cacheExpirationPolicy;

        #endregion

        #region Constructor

        /// <summary>
        /// Both caching flags start true, so a caller must turn caching off explicitly.
        /// AnimateOnLoad and CacheExpirationPolicy keep their field defaults: false and the enum's
        /// zero value.
        /// </summary>
        public BasicImageLoaderSettings()
        {
            CacheToDisk = true;
            CacheToMemory = true;
        }

        #endregion

        #region Public properties

        public bool AnimateOnLoad 
        {
            get { return this.animateOnLoad; }
            set { this.animateOnLoad = value; }
        }

        public bool CacheToMemory
        {
            get { return this.cacheToMemory; }
            set { this.cacheToMemory = value; }
        }

        public bool CacheToDisk
        {
            get { return this.cacheToDisk; }
            set { this.cacheToDisk = value; }
        }

        public CacheExpirationPolicy CacheExpirationPolicy
        {
            get { return this.cacheExpirationPolicy; }
            set { this.cacheExpirationPolicy = value; }
        }

        #endregion
    }
}

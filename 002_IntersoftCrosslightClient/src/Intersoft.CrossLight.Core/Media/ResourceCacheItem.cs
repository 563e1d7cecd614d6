/*
 * Describes one cached resource: a unique cache id built from a new Guid plus the URL's file
 * extension, the lowercased URL, the byte data and its size, and access, modification and expiry
 * dates. The constructor fixes CacheId and Url, and setting RawData keeps Size in step with the
 * data length. IsExpired, NativeObject and RawData are excluded from data-contract serialization,
 * so a serialized item carries its metadata and Size but not its bytes.
 */
using System;
using System.Runtime.Serialization;

namespace Intersoft.Crosslight
{
    public class ResourceCacheItem
    {
        #region Private members

        private byte[] data;
        private string cacheId;
        private string url;
        private int size;
        private DateTime? lastAccessedDate;
        private DateTime? lastModifiedDate;
        private DateTime? expireDate;
        private bool isPurged;
        private object nativeObject;

        #endregion

        #region Constructor

        public ResourceCacheItem(string url)
        {
            // The extension is taken from the original URL before lowercasing, so its case is
            // kept. new Uri throws for a null or relative string, so the constructor needs an
            // absolute URL.
            string extension = GetExtension(url);

            Url = url.ToLowerInvariant();
            // Example: for a path ending in /img/photo.PNG the id is 32 hex digits plus ".PNG". A
            // path with no dot gives the bare 32-digit id.
            CacheId = Guid.NewGuid().ToString("N") + (!String.IsNullOrEmpty(extension) ? "." + GetExtension(url) : "");
        }

        #endregion

        #region Public properties

        public string CacheId
        {
            get { return this.cacheId; }
            set { this.cacheId = value; }
        }
        
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }
        
        public int Size 
        {
            get { return size; }
            set { this.size = value; }
        }
        
        public DateTime? LastAccessedDate
        {
            get { return this.lastAccessedDate; }
            set { this.lastAccessedDate = value; }
        }
        
        public DateTime? LastModifiedDate
        {
            get { return this.lastModifiedDate; }
            set { this.lastModifiedDate = value; }
        }
        
        public DateTime? ExpireDate
        {
            get { return this.expireDate; }
            set { this.expireDate = value; }
        }
        
        public bool IsPurged
        {
            get { return this.isPurged; }
            set { this.isPurged = value; }
        }

        [IgnoreDataMember]
        public bool IsExpired
        {
            get
            {
                // Compares against midnight of the current day, so an item whose ExpireDate falls
                // anywhere on today is not yet expired. A null ExpireDate never expires.
                if (ExpireDate != null)
                    return DateTime.Today > ExpireDate.Value;
                else
                    return false;
            }
        }

        [IgnoreDataMember]
        public object NativeObject
        {
            get { return this.nativeObject; }
            set { this.nativeObject = value; }
        }

        [IgnoreDataMember]
        public byte[] RawData
        {
            get { return this.data; }
            set
            {
                // Assigning null clears the data but leaves Size at its previous value.
                this.data = value;
                
                if (value != null)
                    Size = value.Length; // Set the size as this is the data size
            }
        }

        #endregion

        #region Private methods

        private string GetExtension(string url)
        {
            Uri uri = new Uri(url);
            string path = uri.AbsolutePath;

            // Only the URL path is examined, so a dot in the query string does not count. A dot in
            // a directory name does: /a.b/c yields "b/c".
            if (path.Contains("."))
                return path.Substring(path.LastIndexOf(".") + 1);
            else
                return string.Empty;
        }

        #endregion
    }
}

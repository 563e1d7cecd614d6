/*
 * Caches downloaded resources by URL within sessions. A session is opened asynchronously from an
 * id and optional settings, and is then passed to every read, write, removal, clear and save call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Intersoft.Crosslight
{
    public interface IResourceCacheService : IService
    {
        IList<ResourceCacheItem> GetCachedItems(IResourceCacheSession session);

        Task<IResourceCacheSession> OpenCacheSession(string id, IResourceCacheSettings settings = null);

        Task<byte[]> GetCachedResource(IResourceCacheSession session, string url, DateTime? lastModifiedDate = null);

        /// <summary>
        /// The cache mode is required; the last-modified and expiry dates are nullable and default
        /// to null.
        /// </summary>
        Task AddToCache(IResourceCacheSession session, string url, byte[] data, ResourceCacheMode cacheMode, DateTime? lastModifiedDate = null, DateTime? expireDate = null);

        ResourceCacheItem GetCachedItem(IResourceCacheSession session, string url);

        Task RemoveFromCache(IResourceCacheSession session, string url);

        Task ClearCache(IResourceCacheSession session);

        Task SaveCacheSession(IResourceCacheSession session);
    }
}

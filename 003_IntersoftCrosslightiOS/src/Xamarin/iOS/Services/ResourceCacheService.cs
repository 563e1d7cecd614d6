/*
 * Sessions are keyed by persistence id, and each one holds its folder, its settings and a list of
 * items. A session must come from OpenCacheSession first, because every other method casts the
 * session it is given to the private CacheSession type. OpenCacheSession rebuilds the item list
 * from the index file, AddToCache writes the file and/or keeps the raw data and then trims,
 * GetCachedResource reads the memory copy first and the file second, and SaveCacheSession writes
 * the index back. The sessions dictionary is the lock for every session's item list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.iOS.Services
{
    /// <summary>
    /// Keeps downloaded resources by cache session: in memory (the item's raw data) and on disk (a file per item in
    /// the session's folder under the app's Library/Caches folder, listed by an index that SaveCacheSession writes). Each store
    /// keeps within the session's settings (megabytes); the least recently accessed items leave first.
    /// </summary>
    public class ResourceCacheService : IResourceCacheService
    {
        private const string IndexFileName = "index.txt";
        private const int Megabyte = 1024 * 1024;

        /// <summary>
        /// The dictionary maps a persistence id to its session, and it is also the single lock
        /// object for all sessions' item lists, so two sessions never update their lists at the
        /// same time.
        /// </summary>
        private readonly Dictionary<string, CacheSession> sessions = new Dictionary<string, CacheSession>();

        private class CacheSession : IResourceCacheSession
        {
            public string PersistenceId { get; set; }
            public Guid SessionId { get; set; }
            public IResourceCacheSettings Settings { get; set; }
            public string Folder { get; set; }
            public List<ResourceCacheItem> Items { get; set; }
        }

        public IList<ResourceCacheItem> GetCachedItems(IResourceCacheSession session)
        {
            lock (sessions)
                return ((CacheSession)session).Items.ToList();
        }

        public Task<IResourceCacheSession> OpenCacheSession(string id, IResourceCacheSettings settings = null)
        {
            lock (sessions)
            {
                CacheSession session;

                if (!sessions.TryGetValue(id, out session))
                {
                    // The folder is Library/Caches/<id> beside the Personal folder. DoNotVerify
                    // gives the path even when the folder does not exist yet, and CreateDirectory
                    // then makes it.
                    var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify), "..", "Library", "Caches", id);
                    var index = Path.Combine(folder, IndexFileName);
                    Directory.CreateDirectory(folder);

                    sessions[id] = session = new CacheSession { PersistenceId = id, SessionId = Guid.NewGuid(), Folder = folder, Items = new List<ResourceCacheItem>() };

                    // Each index line holds CacheId, Url, Size and the accessed, modified and
                    // expire dates as ticks, separated by tabs, which is the format
                    // SaveCacheSession writes. Entries whose file has since disappeared are
                    // skipped.
                    if (File.Exists(index))
                        session.Items.AddRange(File.ReadAllLines(index).Select(o => o.Split('\t')).Select(o => new ResourceCacheItem(o[1])
                        {
                            CacheId = o[0], Size = int.Parse(o[2]), LastAccessedDate = ToDate(o[3]), LastModifiedDate = ToDate(o[4]), ExpireDate = ToDate(o[5])
                        }).Where(o => IsOnDisk(session, o)));
                }

                // Settings given on reopening replace the earlier ones. With none given, the
                // earlier settings stay, and a new session gets ImageLoaderGlobalSettings.
                // Reopening an id returns the same session object with the same SessionId.
                session.Settings = settings ?? session.Settings ?? new ImageLoaderGlobalSettings();

                return Task.FromResult<IResourceCacheSession>(session);
            }
        }

        public async Task<byte[]> GetCachedResource(IResourceCacheSession session, string url, DateTime? lastModifiedDate = null)
        {
            var item = GetCachedItem(session, url);

            if (item == null)
                return null;

            // An item is stale when it has expired, or when the caller knows a modified date and
            // the item has none or an older one. For example, if the item was modified on day 1
            // and the caller passes day 2, the item is dropped and null is returned.
            if (item.IsExpired || (lastModifiedDate != null && (item.LastModifiedDate == null || item.LastModifiedDate < lastModifiedDate)))
            {
                await RemoveFromCache(session, url);
                return null;
            }

            // Updating this date is what Trim orders by, so reading an item keeps it from being
            // evicted.
            item.LastAccessedDate = DateTime.Now;

            var data = item.RawData;
            var file = Path.Combine(((CacheSession)session).Folder, item.CacheId);

            // The file is read only when no memory copy exists. The bytes read are not put back
            // into RawData.
            if (data == null && File.Exists(file))
                data = File.ReadAllBytes(file);

            return data;
        }

        public Task AddToCache(IResourceCacheSession session, string url, byte[] data, ResourceCacheMode cacheMode, DateTime? lastModifiedDate = null, DateTime? expireDate = null)
        {
            var cacheSession = (CacheSession)session;
            var item = new ResourceCacheItem(url) { LastModifiedDate = lastModifiedDate, ExpireDate = expireDate, LastAccessedDate = DateTime.Now };

            // Any earlier entry for the url is removed, together with its file, before the new
            // data is written, so the list never holds two entries for one url.
            RemoveFromCache(session, url);

            // Any mode other than Memory writes the file, and any mode other than Disk keeps
            // RawData. Size is set here only for the Disk case.
            if (cacheMode != ResourceCacheMode.Memory)
                File.WriteAllBytes(Path.Combine(cacheSession.Folder, item.CacheId), data);

            if (cacheMode != ResourceCacheMode.Disk)
                item.RawData = data;
            else
                item.Size = data.Length;

            lock (sessions)
            {
                cacheSession.Items.Add(item);
                // Trim runs under the same lock as the Add, so the size totals it sums include the
                // new item.
                Trim(cacheSession);
            }

            return Task.FromResult(true);
        }

        public ResourceCacheItem GetCachedItem(IResourceCacheSession session, string url)
        {
            lock (sessions)
                return ((CacheSession)session).Items.FirstOrDefault(o => o.Url == url.ToLowerInvariant());
        }

        public Task RemoveFromCache(IResourceCacheSession session, string url)
        {
            var item = GetCachedItem(session, url);

            if (item != null)
                Remove((CacheSession)session, item);

            return Task.FromResult(true);
        }

        public Task ClearCache(IResourceCacheSession session)
        {
            // GetCachedItems returns a copy of the list, so removing items while looping over it
            // is allowed.
            foreach (var item in GetCachedItems(session))
                Remove((CacheSession)session, item);

            return Task.FromResult(true);
        }

        public Task SaveCacheSession(IResourceCacheSession session)
        {
            var cacheSession = (CacheSession)session;

            lock (sessions)
                File.WriteAllLines(Path.Combine(cacheSession.Folder, IndexFileName), cacheSession.Items.Where(o => IsOnDisk(cacheSession, o)).Select(o =>
                    string.Join("\t", o.CacheId, o.Url, o.Size, ToText(o.LastAccessedDate), ToText(o.LastModifiedDate), ToText(o.ExpireDate))));

            return Task.FromResult(true);
        }

        // Drops the memory copies, then the files, of the least recently accessed items while a store is over its size.
        private void Trim(CacheSession session)
        {
            // The list is sorted oldest-accessed first and taken once, while the totals are summed
            // again at each step. For example, with a 1 MB limit and memory items of 0.6, 0.5 and
            // 0.3 MB in that order, the total is 1.4 MB, so the 0.6 MB copy is dropped. The total
            // is then 0.8 MB, and the rest stay.
            var byAge = session.Items.OrderBy(o => o.LastAccessedDate).ToList();

            foreach (var item in byAge.Where(o => o.RawData != null))
                if (session.Items.Where(o => o.RawData != null).Sum(o => (long)o.Size) > (long)session.Settings.MaxMemoryCacheSize * Megabyte)
                {
                    item.RawData = null;
                    // Dropping the memory copy of an item that has no file would leave nothing to
                    // read, so such an item is removed entirely.
                    if (!IsOnDisk(session, item))
                        Remove(session, item);
                }

            foreach (var item in byAge.Where(o => IsOnDisk(session, o)))
                if (session.Items.Where(o => IsOnDisk(session, o)).Sum(o => (long)o.Size) > (long)session.Settings.MaxDiskCacheSize * Megabyte)
                    Remove(session, item);
        }

        private static string ToText(DateTime? date)
        {
            // Dates are stored as ticks, and empty text means null; ToDate reverses this. The
            // DateTime's Kind is not kept.
            return date == null ? string.Empty : date.Value.Ticks.ToString();
        }

        private static DateTime? ToDate(string text)
        {
            return text.Length == 0 ? (DateTime?)null : new DateTime(long.Parse(text));
        }

        private static bool IsOnDisk(CacheSession session, ResourceCacheItem item)
        {
            return File.Exists(Path.Combine(session.Folder, item.CacheId));
        }

        private void Remove(CacheSession session, ResourceCacheItem item)
        {
            lock (sessions)
            {
                // File.Delete does not throw when the file is missing, so memory-only items go
                // through this path too. IsPurged tells holders of the item that it has left the
                // cache.
                File.Delete(Path.Combine(session.Folder, item.CacheId));
                item.RawData = null;
                item.IsPurged = true;
                session.Items.Remove(item);
            }
        }
    }
}

/*
 * Loads an image by URL, answering from the image loader's cache session unless told to reload,
 * and otherwise downloading it over HTTP. A downloaded image is stored in memory, on disk or both,
 * as the load's settings say. Each stage is reported to a delegate, and failures or cancellation
 * end in a null result rather than an exception. The cache session is opened lazily from the
 * global settings, reset by Configure, and saved when the app moves to the background or
 * terminates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.iOS.Services
{
    /// <summary>
    /// Loads images by URL over HTTP into the image loader's resource cache session (memory and disk as the load's
    /// settings say) and answers later loads of the same URL from the cache; tells the load's delegate each step.
    /// </summary>
    public class ImageLoaderService : IImageLoaderService
    {
        private const string CacheSessionId = "ImageLoader";
        /// <summary>
        /// Static, so one HttpClient serves every instance and every load.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private ImageLoaderGlobalSettings globalSettings = new ImageLoaderGlobalSettings();
        private IResourceCacheSession cacheSession;

        private class ImageLoaderContext : IImageLoaderContext, IResourceLoaderProgress
        {
            public string Url { get; set; }
            public CancellationTokenSource CancellationToken { get; set; }
            public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
            public object UserData { get; set; }
            public string PlaceholderImage { get; set; }
            public ImageLoaderSettings Settings { get; set; }
            public ResourceCacheItem Cache { get; set; }
            /// <summary>
            /// Stays 0 until a length is known; for example, 4096 of 16384 bytes gives 25. A
            /// missing Content-Length sets TotalBytes to -1, which also yields 0.
            /// </summary>
            public int PercentCompleted { get { return TotalBytes > 0 ? (int)(BytesReceived * 100 / TotalBytes) : 0; } }
            public long BytesReceived { get; set; }
            public long TotalBytes { get; set; }
        }

        private static IResourceCacheService Cache
        {
            get { return ServiceProvider.GetService<IResourceCacheService>(); }
        }

        public void Configure(ImageLoaderGlobalSettings settings)
        {
            globalSettings = settings;
            // Clearing the session makes the next load reopen it with the new settings; the old
            // session is not saved here.
            cacheSession = null;
        }

        public void CancelLoad(CancellationTokenSource cancellationToken)
        {
            if (cancellationToken != null)
                cancellationToken.Cancel();
        }

        public IResourceCacheSession GetImageLoaderCacheSession()
        {
            // The first call waits synchronously on the open task through Result; later calls
            // reuse the stored session.
            return cacheSession ?? (cacheSession = Cache.OpenCacheSession(CacheSessionId, globalSettings).Result);
        }

        public async Task<byte[]> LoadImageAsync(string url, string placeHolderImage, object userData = null, IImageLoaderDelegate loaderDelegate = null, ImageLoaderSettings loaderSettings = null, CancellationTokenSource cancellationToken = null)
        {
            var session = GetImageLoaderCacheSession();
            var settings = loaderSettings ?? new ImageLoaderSettings();
            // The cached item is looked up up front so the delegate can see it during
            // Initializing. When the caller passes no token source a private one is made, so only
            // a caller-supplied source can cancel the load through CancelLoad.
            var context = new ImageLoaderContext { Url = url, PlaceholderImage = placeHolderImage, UserData = userData, Settings = settings,
                CancellationToken = cancellationToken ?? new CancellationTokenSource(), Cache = Cache.GetCachedItem(session, url) };
            var loader = loaderDelegate ?? new ImageLoaderDelegate();

            loader.Initializing(context);

            try
            {
                // ForceLoad skips the cache read; a null from either path leads to a download.
                var data = settings.ForceLoad ? null : await Cache.GetCachedResource(session, url, settings.ModifiedDate);

                if (data == null)
                {
                    loader.Started(context);
                    data = await Download(context, loader);

                    // Disk plus memory gives DiskAndMemory, disk alone gives Disk, and memory
                    // alone gives Memory. With neither flag the data is returned uncached. A Never
                    // expiration policy passes a null expiry date.
                    if (settings.CacheToDisk || settings.CacheToMemory)
                        await Cache.AddToCache(session, url, data,
                            settings.CacheToDisk ? (settings.CacheToMemory ? ResourceCacheMode.DiskAndMemory : ResourceCacheMode.Disk) : ResourceCacheMode.Memory,
                            settings.ModifiedDate, settings.CacheExpirationPolicy == CacheExpirationPolicy.Never ? null : settings.CacheExpireDate);
                }

                // Re-read after a possible add, so Completed sees the entry as it now stands.
                context.Cache = Cache.GetCachedItem(session, url);
                loader.Completed(context, data);

                return data;
            }
            catch (OperationCanceledException) when (context.CancellationToken.IsCancellationRequested)
            {
                // Reached only when this load's own token was cancelled; other cancellations, such
                // as an HttpClient timeout, go to Failed below.
                loader.Canceled(context, "The load was canceled.");
            }
            catch (Exception ex)
            {
                loader.Failed(context, ex);
            }

            return null;
        }

        public void OnStateChanged(IApplicationService service, ApplicationState oldState, ApplicationState newState)
        {
            // Saved only if a session was opened.
            if (cacheSession != null && (newState == ApplicationState.Background || newState == ApplicationState.Terminated))
                Cache.SaveCacheSession(cacheSession);
        }

        private static async Task<byte[]> Download(ImageLoaderContext context, IImageLoaderDelegate loader)
        {
            var token = context.CancellationToken.Token;
            var request = new HttpRequestMessage(HttpMethod.Get, context.Url);

            foreach (var header in context.Headers)
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);

            // ResponseHeadersRead returns as soon as the headers arrive, so the body streams in
            // chunks and progress can be reported. A non-success status throws here and ends in
            // Failed.
            using (var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token))
            using (var stream = await response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync(token))
            using (var data = new MemoryStream())
            {
                var buffer = new byte[16384];
                int read;
                context.TotalBytes = response.Content.Headers.ContentLength ?? -1;

                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    data.Write(buffer, 0, read);
                    context.BytesReceived += read;
                    // Reported after every chunk of up to 16384 bytes, with the context acting as
                    // its own progress record.
                    loader.Progress(context, context);
                }

                return data.ToArray();
            }
        }
    }
}

/*
 * Loads images asynchronously as byte arrays. It also offers global configuration, cancellation, a
 * cache session and application state change notifications.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Intersoft.Crosslight
{
    public interface IImageLoaderService : IService, INotifyApplicationStateChanged
    {
        void Configure(ImageLoaderGlobalSettings settings);

        void CancelLoad(CancellationTokenSource cancellationToken);

        IResourceCacheSession GetImageLoaderCacheSession();

        /// <summary>
        /// Only url and placeHolderImage are required; userData, the delegate, the settings and the
        /// cancellation source default to null.
        /// </summary>
        Task<byte[]> LoadImageAsync(string url, string placeHolderImage, object userData = null, IImageLoaderDelegate loaderDelegate = null, ImageLoaderSettings loaderSettings = null, CancellationTokenSource cancellationToken = null);
    }
}

/*
 * Loads a resource asynchronously as bytes, and only url is required. CancelLoad takes a
 * cancellation source rather than the returned task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Intersoft.Crosslight
{
    public interface IResourceLoaderService : IService
    {
        void CancelLoad(CancellationTokenSource cancellationToken);

        Task<byte[]> LoadResourceAsync(string url, object userData = null, IResourceLoaderDelegate loaderDelegate = null, CancellationTokenSource cancellationToken = null);
    }
}

/*
 * Extends the resource loader context with a placeholder image, image loader settings and a cache
 * item.
 */
namespace Intersoft.Crosslight
{
    public interface IImageLoaderContext : IResourceLoaderContext
    {
        string PlaceholderImage { get; }
        ImageLoaderSettings Settings { get; }
        ResourceCacheItem Cache { get; }
    }
}

/*
 * Read-only maximum disk and memory cache sizes, as int values.
 */
namespace Intersoft.Crosslight
{
    public interface IResourceCacheSettings
    {
        int MaxDiskCacheSize { get; }

        int MaxMemoryCacheSize { get; }
    }
}

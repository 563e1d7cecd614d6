/*
 * Cache storage: Disk (0), Memory (1) or DiskAndMemory (2).
 */
namespace Intersoft.Crosslight
{
    public enum ResourceCacheMode
    {
        Disk,
        Memory,
        DiskAndMemory
    }
}

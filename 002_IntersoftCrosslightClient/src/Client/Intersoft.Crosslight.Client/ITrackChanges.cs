/*
 * Declares one read-write boolean, SuspendTrackChanges, for objects that track changes.
 */
namespace Intersoft.Crosslight
{
    public interface ITrackChanges
    {
        bool SuspendTrackChanges { get; set; }
    }
}

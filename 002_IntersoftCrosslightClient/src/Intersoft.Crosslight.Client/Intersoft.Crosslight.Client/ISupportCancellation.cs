/*
 * A single parameterless Cancel method for objects that can be cancelled.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportCancellation
    {
        void Cancel();
    }
}

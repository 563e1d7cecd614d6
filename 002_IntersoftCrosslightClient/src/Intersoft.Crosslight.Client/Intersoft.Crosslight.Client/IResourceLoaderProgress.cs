/*
 * Download progress as an int percentage, with the received and total byte counts as long values.
 */
namespace Intersoft.Crosslight
{
    public interface IResourceLoaderProgress
    {
        int PercentCompleted { get; }

        long BytesReceived { get; }

        long TotalBytes { get; }
    }
}

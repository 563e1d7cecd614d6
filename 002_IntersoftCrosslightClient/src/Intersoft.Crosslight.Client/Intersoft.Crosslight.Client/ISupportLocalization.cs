/*
 * Exposes a read-only observable resource for localized strings.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportLocalization
    {
        IObservableResource Resources { get; }
    }
}

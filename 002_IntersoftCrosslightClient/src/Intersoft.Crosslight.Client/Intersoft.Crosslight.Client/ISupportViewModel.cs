/*
 * Exposes the associated view model through a read-only property.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportViewModel
    {
        IViewModel ViewModel { get; }
    }
}

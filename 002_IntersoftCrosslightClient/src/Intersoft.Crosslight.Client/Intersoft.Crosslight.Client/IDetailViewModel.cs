/*
 * A view model holding one item; the generic form retypes Item using new.
 */
namespace Intersoft.Crosslight
{
    public interface IDetailViewModel : IViewModel
    {
        object Item { get; set; }
    }

    public interface IDetailViewModel<T> : IDetailViewModel where T : class
    {
        new T Item { get; set; }
    }
}

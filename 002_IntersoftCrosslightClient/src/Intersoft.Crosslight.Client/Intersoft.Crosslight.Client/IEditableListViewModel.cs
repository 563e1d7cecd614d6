/*
 * A list view model with a settable editing flag; the generic form adds IListViewModel<T>.
 */
namespace Intersoft.Crosslight
{
    public interface IEditableListViewModel : IViewModel
    {
        bool IsEditing { get; set; }
    }

    public interface IEditableListViewModel<T> : IEditableListViewModel, IListViewModel<T> where T : class
    {
    }
}

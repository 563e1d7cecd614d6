namespace Intersoft.Crosslight
{
    public interface IEditableListViewModel<T> : IListViewModel<T> where T : class
    {
        bool IsEditing { get; set; }
    }
}

using Intersoft.Crosslight.ViewModels;

namespace Intersoft.Crosslight.iOS
{
    /// <summary>
    /// The view model for collection that supports editing operation.
    /// </summary>
    /// <typeparam name="T">The type from which the items will be derived.</typeparam>
    /// <remarks>This ListViewModel contains the additional functionality for editing and section changing.</remarks>
    public class FormListViewModel<T> : EditableListViewModelBase<T> where T : class
    {
    }
}

/*
 * Receives the selected items as an INotifyCollectionChanged collection.
 */
using System.Collections.Specialized;

namespace Intersoft.Crosslight
{
    public interface IMultipleSelectionObserver
    {
        void OnSelectedItemsChanged(INotifyCollectionChanged selectedItems);
    }
}

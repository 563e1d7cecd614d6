/*
 * Receives items through SetItems and reads them by int index or IndexPath; it can also map an
 * item back to its IndexPath.
 */
using System.Collections;

namespace Intersoft.Crosslight
{
    public interface IListAccessor
    {
        object this[int index] { get; }

        void SetItems(IEnumerable items);

        object GetItemAt(IndexPath indexPath);

        IndexPath GetItemIndex(object item);
    }
}

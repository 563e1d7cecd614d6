/*
 * Exposes a DataChanged event and a method that reports a changed item.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IDataChangeTracker
    {
        event EventHandler<DataChangedEventArgs> DataChanged;

        void OnDataChanged(object item);
    }
}

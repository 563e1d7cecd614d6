using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Provides data for the DataChanged event of a data change tracker.
    /// </summary>
    public class DataChangedEventArgs : EventArgs
    {
        public DataChangedEventArgs(object item)
        {
            this.Item = item;
        }

        public DataChangedEventArgs(object item, bool isRepositioned)
            : this(item)
        {
            this.IsRepositioned = isRepositioned;
        }

        public object Item { get; private set; }

        /// <summary>
        /// Gets whether the changed item moved to another position.
        /// </summary>
        public bool IsRepositioned { get; private set; }
    }
}

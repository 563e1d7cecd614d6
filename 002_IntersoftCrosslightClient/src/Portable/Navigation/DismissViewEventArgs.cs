using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Provides data for the ViewDismissed event.
    /// </summary>
    public class DismissViewEventArgs : EventArgs
    {
        public DismissViewEventArgs(NavigationResult result)
        {
            this.Result = result;
        }

        public NavigationResult Result { get; private set; }
    }
}

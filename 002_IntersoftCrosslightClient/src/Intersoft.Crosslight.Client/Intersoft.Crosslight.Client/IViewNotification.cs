/*
 * Declares the ViewDismissed event, which carries DismissViewEventArgs.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IViewNotification
    {
        event EventHandler<DismissViewEventArgs> ViewDismissed;
    }
}

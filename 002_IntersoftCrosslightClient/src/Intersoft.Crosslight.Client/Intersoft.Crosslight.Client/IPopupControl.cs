/*
 * Popup lifecycle: Show takes a callback that receives a PopupCloseAction, while Close and Destroy
 * take no arguments.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IPopupControl
    {
        void Show(Action<PopupCloseAction> closeCallback);

        void Close();

        void Destroy();
    }
}

/*
 * Adds titled messages to the base presenter, optionally with buttons, where the callback receives
 * an int.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IMessagePresenter : IPresenter
    {
        void Show(string message, string title);

        void Show(string message, string title, string[] buttons, Action<int> actionCallback);
    }
}

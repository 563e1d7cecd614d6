/*
 * Finds named elements in a view and schedules actions on the UI thread, or on a background thread
 * after an int delay that returns an IAsyncResult.
 */
using System;

namespace Intersoft.Crosslight
{
    public interface IViewService : IService
    {
        object FindName(object view, string name);

        T FindName<T>(object view, string name) where T : class;

        bool IsRunningOnUIThread();

        void RunOnUIThread(Action action);

        void RunOnUIThreadIfNeeded(Action action);

        IAsyncResult RunOnBackgroundThread(Action action, int delay);
    }
}

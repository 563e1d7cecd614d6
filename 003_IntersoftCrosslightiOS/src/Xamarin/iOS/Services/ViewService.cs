/*
 * Gives platform-neutral code access to iOS key-value lookup and threading. FindName reads a named
 * key from an NSObject view, the UI-thread methods dispatch actions to the main thread, and
 * RunOnBackgroundThread runs an action on a task after an optional delay.
 */
using System;
using Foundation;
using System.Threading;
using System.Threading.Tasks;

namespace Intersoft.Crosslight.iOS.Services
{
    public class ViewService : IViewService
    {
        /// <summary>
        /// Created lazily and kept for later calls. It is used for dispatch only when no shared
        /// UIApplication exists.
        /// </summary>
        private NSObject obj;

        public object FindName(object view, string name)
        {
            object result = null;

            try
            {
                // Views that are not NSObject, and key lookups that throw, both give null. A
                // failure is only logged at debug level.
                if (view is NSObject)
                {
                    result = ((NSObject)view).ValueForKey(new NSString(name));
                }
            }
            catch
            {
                Logger.Debug(this, "VFK Exception while finding name {0}", name);
            }

            return result;
        }

        public T FindName<T>(object view, string name) where T : class
        {
            // A found value of another type makes the cast throw InvalidCastException, while null
            // passes through.
            return (T)FindName(view, name);
        }

        public bool IsRunningOnUIThread()
        {
            return NSThread.Current.IsMainThread;
        }

        public void RunOnUIThread(Action action)
        {
            UIKit.UIApplication app = UIKit.UIApplication.SharedApplication;
            
            if (app != null)
                app.InvokeOnMainThread(() => action());
            else
            {
                if (obj == null)
                    obj = new NSObject();
                
                obj.InvokeOnMainThread(action);
            }
        }

        public void RunOnUIThreadIfNeeded(Action action)
        {
            // On the main thread the action runs inline at once; otherwise it is queued to the
            // main thread.
            if (!IsRunningOnUIThread())
                RunOnUIThread(action);
            else
                action();
        }

        /// <summary>
        /// Performs a task on a background thread.
        /// </summary>
        /// <param name="action">The action to execute on a background thread.</param>
        /// <param name="delay">The time, the action shall be delayed to get executed.</param>
        /// <returns>IAsyncResult, the result of the operation.</returns>
        public IAsyncResult RunOnBackgroundThread(Action action, int delay)
        {
            return Task.Factory.StartNew(() =>
            {
                // delay is in milliseconds, and zero or negative runs at once. The sleep blocks
                // the task's thread for the whole delay.
                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }

                action();
            });
        }
    }
}

/*
 * View model base: change notification, disposal, application context, a settable title, and a
 * separate service disposal method.
 */
using System;
using System.ComponentModel;

namespace Intersoft.Crosslight
{
    public interface IViewModel : INotifyPropertyChanged, IDisposable
    {
        IApplicationContext Context { get; }

        string Title { get; set; }

        void DisposeServices();
    }
}

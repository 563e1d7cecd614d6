/*
 * Disposable, change-notifying string resource with key lookup, an optional culture, property
 * value lookup and a disposed flag.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Intersoft.Crosslight
{
    public interface IObservableResource : INotifyPropertyChanged, IDisposable
    {
        bool IsDisposed { get; }

        string GetPropertyValue(string property);

        string GetString(string key);

        string GetString(string key, CultureInfo culture);

    }
}

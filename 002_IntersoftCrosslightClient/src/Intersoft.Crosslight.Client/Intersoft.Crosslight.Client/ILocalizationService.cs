/*
 * Holds localized resources and culture settings. It registers default and extra
 * IObservableResource instances, reads strings by key, and sets the culture and the UI culture.
 */
using System;
using System.Globalization;

namespace Intersoft.Crosslight
{
    public interface ILocalizationService : IService
    {
        /// <summary>
        /// Uses a plain EventHandler, so the event arguments carry no culture.
        /// </summary>
        event EventHandler CultureChanged;

        bool AutoUpdateBindings { get; set; }

        CultureInfo CurrentUICulture { get; }

        IObservableResource GetResource();

        string GetString(string resourceKey);

        string GetString<TType>(string resourceKey);

        void RegisterDefaultResource(IObservableResource resource);

        void RegisterResource(IObservableResource resource);

        void SetCulture(CultureInfo culture);

        void SetUICulture(CultureInfo culture);
    }
}

/*
 * Exposes the running application's root view model and its type, main type and assembly, exported
 * types, system language, platform and device details, plus a settable tag.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Intersoft.Crosslight
{
    public interface IApplicationContext
    {
        IViewModel RootViewModel { get; set; }

        Type RootViewModelType { get; set; }

        Type MainType { get; }

        Assembly MainAssembly { get; }

        Type[] ExportedTypes { get; }

        CultureInfo SystemLanguage { get; }

        PlatformInfo Platform { get; }

        DeviceInfo Device { get; }

        object Context { get; }

        object Tag { get; set; }
    }
}

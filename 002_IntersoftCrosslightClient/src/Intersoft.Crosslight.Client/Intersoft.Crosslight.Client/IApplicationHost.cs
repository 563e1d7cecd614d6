/*
 * Gives access to the hosting application object, its type and the assemblies it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Intersoft.Crosslight
{
    public interface IApplicationHost
    {
        object ApplicationInstance { get; }

        Type ApplicationType { get; }

        IEnumerable<Assembly> GetLoadedAssemblies();
    }
}

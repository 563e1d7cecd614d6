/*
 * Describes one container entry by name, key and target type, with instance creation, retrieval
 * and cache invalidation.
 */
using System;

namespace Intersoft.Crosslight.Containers
{
    public interface IRegistration
    {
        string Name { get;}

        string Key { get; }

        Type ResolvesTo { get; }

        IRegistration WithLifetimeManager(ILifetimeManager manager);

        void InvalidateInstanceCache();

        object CreateInstance();

        object GetInstance();
    }
}

/*
 * Static facade over a single IocContainer that is built in the static constructor and shared by
 * every member. AddService registers a type mapping, a ready instance or a factory. The GetService
 * methods check CanResolve first and return null when nothing is registered. GetServices returns
 * every resolvable registration of a type.
 */
using System;
using System.Collections.Generic;

using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight
{
    public class ServiceProvider : IDisposable
    {
        /// <summary>
        /// One container for the whole process. Every static member reads this field.
        /// </summary>
        private static IDependencyContainer dependencyContainer;

        static ServiceProvider()
        {
            dependencyContainer = new IocContainer();
        }

        public static void AddService<TType, TImpl>()
            where TImpl : class, TType
            where TType : class, IService
        {
            // The container maps TType to TImpl and builds TImpl when TType is resolved.
            dependencyContainer.Register<TType, TImpl>().WithLifetimeManager(new ContainerLifetime());
        }

        public static void AddService<TType>(TType instance) where TType : class, IService
        {
            dependencyContainer.RegisterInstance(instance);
        }

        public static void AddService<TType>(Func<IDependencyResolver, TType> func)
            where TType : class, IService
        {
            // The factory receives the resolver, so it can pull its own dependencies from the same
            // container.
            dependencyContainer.Register(func).WithLifetimeManager(new ContainerLifetime());
        }

        public static TType GetService<TType>()
            where TType : class, IService
        {
            // Checking CanResolve first means an unregistered type returns null without Resolve
            // ever being called.
            if (dependencyContainer.CanResolve<TType>())
            {
                return dependencyContainer.Resolve<TType>();
            }
            return default(TType);
        }

        public static TType GetService<TType>(bool newInstance)
            where TType : class, IService
        {
            if (dependencyContainer.CanResolve<TType>())
            {
                // This overload skips Resolve and asks the registration to create the object
                // directly.
                IRegistration registration = dependencyContainer.GetRegistration<TType>();

                // The "as" cast yields null if the created object is not a TType.
                return (registration.CreateInstance() as TType);
            }
            return default(TType);
        }

        public static IEnumerable<TType> GetServices<TType>()
            where TType : class, IService
        {
            // Unlike the GetService methods, this call has no CanResolve guard.
            return dependencyContainer.ResolveAll<TType>();
        }

        public static object GetService(Type serviceType)
        {
            if (dependencyContainer.CanResolve(serviceType))
            {
                return dependencyContainer.Resolve(serviceType);
            }
            return null;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // The field is static, so disposing any instance clears the container for every
            // caller.
            dependencyContainer = null;
        }

        #endregion
    }
}

/*
 * Registers, looks up and removes container entries keyed by type and an optional name. There are
 * three kinds of registration: factory delegates that receive the resolver, ready-made instances,
 * and interface-to-implementation type mappings. Each kind comes in generic and System.Type forms,
 * with and without a name. Every Register and RegisterInstance call returns an IRegistration,
 * whose WithLifetimeManager can override DefaultLifetimeManager for that one entry.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Containers
{
    public interface IDependencyRegistrar
    {
        ILifetimeManager DefaultLifetimeManager { get; set; }

        IRegistration Register<TType>(Func<IDependencyResolver, TType> func) where TType : class;

        IRegistration Register<TType>(string name, Func<IDependencyResolver, TType> func) where TType : class;

        IRegistration Register(Type type, Func<IDependencyResolver, object> func);

        IRegistration Register(string name, Type type, Func<IDependencyResolver, object> func);

        IRegistration RegisterInstance<TType>(TType instance) where TType : class;

        IRegistration RegisterInstance<TType>(string name, TType instance) where TType : class;

        IRegistration RegisterInstance(Type type, object instance);

        IRegistration RegisterInstance(string name, Type type, object instance);

        /// <summary>
        /// The TImpl : class, TType constraint makes the compiler reject an implementation that is
        /// not assignable to TType. The Type-based Register(Type, Type) overloads below have no
        /// such compile-time check.
        /// </summary>
        IRegistration Register<TType, TImpl>() where TType : class where TImpl : class, TType;

        IRegistration Register<TType, TImpl>(string name) where TType : class where TImpl : class, TType;

        IRegistration Register(Type tType, Type tImpl);

        IRegistration Register(string name, Type tType, Type tImpl);

        void Remove(IRegistration ireg);

        void Remove<TType>() where TType : class;

        IRegistration GetRegistration<TType>() where TType : class;

        IRegistration GetRegistration<TType>(string name) where TType : class;

        IRegistration GetRegistration(Type type);

        IRegistration GetRegistration(string name, Type type);

        IRegistration GetSpecificRegistration<TType>(string name) where TType : class;

        /// <summary>
        /// Returns a sequence rather than a single IRegistration.
        /// </summary>
        IEnumerable<IRegistration> GetRegistrations<TType>() where TType : class;

        IEnumerable<IRegistration> GetRegistrations(Type type);
    }
}

/*
 * Keeps a locked list of registrations, each pairing a type and an optional name with a factory
 * and an optional lifetime manager. Register replaces any entry with the same type and name.
 * Resolve finds that exact pair and asks its registration for an instance, while ResolveAll takes
 * every registration whose type is assignable to the requested one. A registration with no
 * lifetime manager runs its factory on each resolve, and RegisterInstance attaches a
 * ContainerLifetime so the given object comes back each time. Lookups read or copy the list under
 * the lock, but factories run after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Intersoft.Crosslight.Containers
{
    /// <summary>
    /// A dependency container that keeps registrations by type and name.
    /// Without a lifetime manager every resolve creates a new instance.
    /// </summary>
    public class IocContainer : IDependencyContainer
    {
        /// <summary>
        /// Created once when the class initializes; like any new container, its
        /// DefaultLifetimeManager starts null.
        /// </summary>
        private static readonly IocContainer current = new IocContainer();

        /// <summary>
        /// Kept in insertion order; lookups take the last match, although Register leaves at most
        /// one entry per type and name.
        /// </summary>
        private readonly List<Registration> registrations = new List<Registration>();

        /// <summary>
        /// Gets the container shared by the application.
        /// </summary>
        public static IocContainer Current
        {
            get { return current; }
        }

        /// <summary>
        /// Read once in each registration's constructor, so changing it later has no effect on
        /// registrations that already exist.
        /// </summary>
        public ILifetimeManager DefaultLifetimeManager { get; set; }

        #region IDependencyRegistrar Members

        public IRegistration Register<TType>(Func<IDependencyResolver, TType> func) where TType : class
        {
            // The lambda adapts the typed factory to the object-returning factory that the list
            // stores.
            return Register(null, typeof(TType), c => func(c));
        }

        public IRegistration Register<TType>(string name, Func<IDependencyResolver, TType> func) where TType : class
        {
            return Register(name, typeof(TType), c => func(c));
        }

        public IRegistration Register(Type type, Func<IDependencyResolver, object> func)
        {
            return Register(null, type, func);
        }

        public IRegistration Register(string name, Type type, Func<IDependencyResolver, object> func)
        {
            var registration = new Registration(this, name, type, func);

            lock (registrations)
            {
                // Drops an earlier entry with the same type and name, null names included, so two
                // Register<IFoo> calls leave only the second.
                registrations.RemoveAll(o => o.Type == type && o.Name == name);
                registrations.Add(registration);
            }

            return registration;
        }

        public IRegistration RegisterInstance<TType>(TType instance) where TType : class
        {
            return RegisterInstance(null, typeof(TType), instance);
        }

        public IRegistration RegisterInstance<TType>(string name, TType instance) where TType : class
        {
            return RegisterInstance(name, typeof(TType), instance);
        }

        public IRegistration RegisterInstance(Type type, object instance)
        {
            return RegisterInstance(null, type, instance);
        }

        public IRegistration RegisterInstance(string name, Type type, object instance)
        {
            // The constant factory hands back the given object, and the ContainerLifetime set
            // afterwards replaces whatever DefaultLifetimeManager the constructor copied.
            return Register(name, type, c => instance).WithLifetimeManager(new ContainerLifetime());
        }

        public IRegistration Register<TType, TImpl>() where TType : class where TImpl : class, TType
        {
            return Register(null, typeof(TType), typeof(TImpl));
        }

        public IRegistration Register<TType, TImpl>(string name) where TType : class where TImpl : class, TType
        {
            return Register(name, typeof(TType), typeof(TImpl));
        }

        public IRegistration Register(Type tType, Type tImpl)
        {
            return Register(null, tType, tImpl);
        }

        public IRegistration Register(string name, Type tType, Type tImpl)
        {
            // Activator.CreateInstance needs a public parameterless constructor on tImpl, and the
            // factory ignores the resolver it is given.
            return Register(name, tType, c => Activator.CreateInstance(tImpl));
        }

        public void Remove(IRegistration ireg)
        {
            lock (registrations)
                registrations.Remove(ireg as Registration);
        }

        public void Remove<TType>() where TType : class
        {
            // Matches the exact type under every name; registrations of derived types are kept.
            lock (registrations)
                registrations.RemoveAll(o => o.Type == typeof(TType));
        }

        public IRegistration GetRegistration<TType>() where TType : class
        {
            return GetRegistration(null, typeof(TType));
        }

        public IRegistration GetRegistration<TType>(string name) where TType : class
        {
            return GetRegistration(name, typeof(TType));
        }

        public IRegistration GetRegistration(Type type)
        {
            return GetRegistration(null, type);
        }

        public IRegistration GetRegistration(string name, Type type)
        {
            // Matches the exact type and name; a null name finds only the unnamed entry, never a
            // named one.
            lock (registrations)
                return registrations.LastOrDefault(o => o.Type == type && o.Name == name);
        }

        public IRegistration GetSpecificRegistration<TType>(string name) where TType : class
        {
            return GetRegistration(name, typeof(TType));
        }

        public IEnumerable<IRegistration> GetRegistrations<TType>() where TType : class
        {
            return GetRegistrations(typeof(TType));
        }

        public IEnumerable<IRegistration> GetRegistrations(Type type)
        {
            // Unlike the exact lookup, this matches any type assignable to the requested one,
            // under any name, and returns a list copied inside the lock.
            lock (registrations)
                return registrations.Where(o => type.IsAssignableFrom(o.Type)).ToList();
        }

        #endregion

        #region IDependencyResolver Members

        public TType Resolve<TType>() where TType : class
        {
            return (TType)Resolve(null, typeof(TType));
        }

        public TType Resolve<TType>(string name) where TType : class
        {
            return (TType)Resolve(name, typeof(TType));
        }

        public object Resolve(Type type)
        {
            return Resolve(null, type);
        }

        public object Resolve(string name, Type type)
        {
            var registration = GetRegistration(name, type);

            // A missing pair throws instead of returning null; CanResolve performs the same lookup
            // without throwing.
            if (registration == null)
                throw new KeyNotFoundException(String.Format("No registration for type {0} named '{1}'.", type.FullName, name));

            return registration.GetInstance();
        }

        /// <summary>
        /// Resolves every registration whose type is, or derives from, the specified type.
        /// </summary>
        public IEnumerable<TType> ResolveAll<TType>() where TType : class
        {
            return ResolveAll(typeof(TType)).Cast<TType>();
        }

        public IEnumerable<object> ResolveAll(Type type)
        {
            // ToList creates every instance immediately and null results are dropped, so fewer
            // items than registrations may come back.
            return GetRegistrations(type).Select(o => o.GetInstance()).Where(o => o != null).ToList();
        }

        public Func<TType> LazyResolve<TType>() where TType : class
        {
            // Nothing is looked up until the delegate runs, so a missing registration throws only
            // then, and each call resolves afresh.
            return () => Resolve<TType>();
        }

        public Func<TType> LazyResolve<TType>(string name) where TType : class
        {
            return () => Resolve<TType>(name);
        }

        public Func<object> LazyResolve(Type type)
        {
            return () => Resolve(type);
        }

        public Func<object> LazyResolve(string name, Type type)
        {
            return () => Resolve(name, type);
        }

        public bool CanResolve<TType>() where TType : class
        {
            return CanResolve(null, typeof(TType));
        }

        public bool CanResolve<TType>(string name) where TType : class
        {
            return CanResolve(name, typeof(TType));
        }

        public bool CanResolve(Type type)
        {
            return CanResolve(null, type);
        }

        public bool CanResolve(string name, Type type)
        {
            return GetRegistration(name, type) != null;
        }

        #endregion

        /// <summary>
        /// Holds one type-name pair with its factory, its lifetime manager and the instance slot
        /// that ContainerLifetime caches into.
        /// </summary>
        internal class Registration : IRegistration
        {
            private readonly IocContainer container;
            private readonly Func<IDependencyResolver, object> factory;
            private ILifetimeManager lifetimeManager;

            internal Registration(IocContainer container, string name, Type type, Func<IDependencyResolver, object> factory)
            {
                this.container = container;
                this.factory = factory;
                this.lifetimeManager = container.DefaultLifetimeManager;
                Name = name;
                Type = type;
            }

            internal Type Type { get; private set; }

            /// <summary>
            /// Null means no instance is cached yet.
            /// </summary>
            internal object Instance { get; set; }

            public string Name { get; private set; }

            public string Key
            {
                // For example, a string type named "main" gives "System.String:main"; a null name
                // leaves the key ending in a colon.
                get { return Type.FullName + ":" + Name; }
            }

            public Type ResolvesTo
            {
                get { return Type; }
            }

            public IRegistration WithLifetimeManager(ILifetimeManager manager)
            {
                // Returns this so calls can chain, as RegisterInstance does right after Register.
                lifetimeManager = manager;
                return this;
            }

            public void InvalidateInstanceCache()
            {
                // Without a lifetime manager nothing is cached, so there is nothing to clear.
                if (lifetimeManager != null)
                    lifetimeManager.InvalidateInstanceCache(this);
            }

            public object CreateInstance()
            {
                // Passes the owning container as the resolver, so a factory can resolve its own
                // dependencies.
                return factory(container);
            }

            public object GetInstance()
            {
                // A manager decides whether to reuse an instance or create one; without a manager,
                // each call runs the factory.
                return lifetimeManager != null ? lifetimeManager.GetInstance(this) : CreateInstance();
            }
        }
    }
}

/*
 * Keeps one registered logger type, optional category and type factories, and a map from event
 * source interfaces to implementation types. GetLogger by category or by type uses its factory
 * when one is registered, and otherwise falls back to creating the registered logger type. With
 * nothing registered, all three return null. Registering again replaces the earlier registration.
 */
using System;
using System.Collections.Generic;
using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Hands out loggers made by the registered factories, and the registered event sources.
    /// </summary>
    public class LogService : ILogService
    {
        /// <summary>
        /// Handed to the factory builders as their IDependencyResolver; this class registers
        /// nothing in it itself.
        /// </summary>
        private readonly IocContainer container = new IocContainer();
        private readonly Dictionary<Type, Type> eventSources = new Dictionary<Type, Type>();
        private Type loggerType;
        private Func<string, ILog> categoryFactory;
        private Func<Type, ILog> typeFactory;

        public ILog GetLogger()
        {
            // Creates a new instance on every call through Activator.CreateInstance, so the
            // registered type needs a public parameterless constructor.
            return loggerType != null ? (ILog)Activator.CreateInstance(loggerType) : null;
        }

        public ILog GetLogger(string category)
        {
            return categoryFactory != null ? categoryFactory(category) : GetLogger();
        }

        public ILog GetLogger(Type type)
        {
            return typeFactory != null ? typeFactory(type) : GetLogger();
        }

        public TEventSource GetEventSource<TEventSource>(Type type) where TEventSource : class, IEventSource
        {
            Type implementation;
            // Looks up by TEventSource and creates a fresh instance each call; an interface that
            // was never registered gives null.
            return eventSources.TryGetValue(typeof(TEventSource), out implementation) ? (TEventSource)Activator.CreateInstance(implementation) : null;
        }

        public void RegisterEventSource<TInterface, TImpl>() where TInterface : class, IEventSource where TImpl : class, TInterface
        {
            eventSources[typeof(TInterface)] = typeof(TImpl);
        }

        public void Register<T>() where T : class, ILog
        {
            loggerType = typeof(T);
        }

        public void RegisterByCategory(Func<IDependencyResolver, Func<string, ILog>> func)
        {
            // func runs once, at registration, and the factory it returns is kept and reused by
            // every later GetLogger(string) call.
            categoryFactory = func(container);
        }

        public void RegisterByType(Func<IDependencyResolver, Func<Type, ILog>> func)
        {
            typeFactory = func(container);
        }
    }
}

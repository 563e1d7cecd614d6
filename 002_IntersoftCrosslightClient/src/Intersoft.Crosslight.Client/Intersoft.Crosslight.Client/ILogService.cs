/*
 * Hands out ILog instances by default, by category or by type, and registers logger and event
 * source implementations.
 */
using System;
using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight
{
    public interface ILogService : IService
    {
        ILog GetLogger();

        ILog GetLogger(string category);

        ILog GetLogger(Type type);

        TEventSource GetEventSource<TEventSource>(Type type) where TEventSource: class, IEventSource;

        void RegisterEventSource<TInterface, TImpl>() where TInterface: class, IEventSource where TImpl : class, TInterface;

        void Register<T>() where T : class, ILog;

        /// <summary>
        /// The outer Func receives the resolver; the Func it returns builds an ILog for each
        /// category string.
        /// </summary>
        void RegisterByCategory(Func<IDependencyResolver, Func<string, ILog>> func);

        void RegisterByType(Func<IDependencyResolver, Func<Type, ILog>> func);
    }
}

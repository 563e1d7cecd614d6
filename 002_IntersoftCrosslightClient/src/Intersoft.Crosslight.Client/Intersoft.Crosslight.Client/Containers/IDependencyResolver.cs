/*
 * Resolves registered dependencies by generic type or System.Type, most forms optionally narrowed
 * by name. A lookup can return a single object, all matches, a deferred factory, or a yes/no
 * check.
 */
using System;
using System.Collections.Generic;

namespace Intersoft.Crosslight.Containers
{
    public interface IDependencyResolver
    {
        TType Resolve<TType>() where TType : class;

        TType Resolve<TType>(string name) where TType : class;

        object Resolve(Type type);

        object Resolve(string name, Type type);

        IEnumerable<TType> ResolveAll<TType>() where TType : class;

        IEnumerable<object> ResolveAll(Type type);

        /// <summary>
        /// Hands back a Func instead of an object, so the lookup runs when the caller invokes it,
        /// not at this call.
        /// </summary>
        Func<TType> LazyResolve<TType>() where TType : class;

        Func<TType> LazyResolve<TType>(string name) where TType : class;

        Func<object> LazyResolve(Type type);

        Func<object> LazyResolve(string name, Type type);

        bool CanResolve<TType>() where TType : class;

        bool CanResolve<TType>(string name) where TType : class;

        bool CanResolve(Type type);

        bool CanResolve(string name, Type type);
    }
}

/*
 * Routes published payloads to subscribers keyed by the TEvent type argument, not by the payload
 * type. Each subscription stores the handler's MethodInfo and its target, held weakly unless a
 * strong reference is requested or the handler is static. Publish first drops subscriptions whose
 * targets were collected, then copies the list under the lock and invokes outside it. Handlers can
 * therefore subscribe or unsubscribe during delivery without disturbing the loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Delivers published payloads to the subscribers of an event type. Subscribers are held by
    /// weak reference unless <see cref="SubscribeOptions.UseStrongReference"/> is given.
    /// </summary>
    public class EventAggregator
    {
        /// <summary>
        /// Process-wide instance; separately created aggregators share no subscriptions with it.
        /// </summary>
        private static readonly EventAggregator defaultAggregator = new EventAggregator();

        private readonly Dictionary<Type, List<Subscription>> subscriptions = new Dictionary<Type, List<Subscription>>();

        public static EventAggregator Default
        {
            get { return defaultAggregator; }
        }

        public void Subscribe<TEvent, TPayload>(Action<TPayload> action, SubscribeOptions options = SubscribeOptions.Default)
        {
            lock (subscriptions)
            {
                List<Subscription> list;

                if (!subscriptions.TryGetValue(typeof(TEvent), out list))
                    subscriptions[typeof(TEvent)] = list = new List<Subscription>();

                // No duplicate check, so subscribing the same action twice delivers each payload
                // to it twice.
                list.Add(new Subscription(action, (options & SubscribeOptions.UseStrongReference) != 0));
            }
        }

        public void Unsubscribe<TEvent, TPayload>(Action<TPayload> action)
        {
            lock (subscriptions)
            {
                List<Subscription> list;

                if (subscriptions.TryGetValue(typeof(TEvent), out list))
                    list.RemoveAll(o => o.Method == action.Method && o.Target == action.Target);
            }
        }

        public void Publish<TEvent, TPayload>(TPayload payload)
        {
            List<Subscription> list;

            lock (subscriptions)
            {
                if (!subscriptions.TryGetValue(typeof(TEvent), out list))
                    return;

                // Collected weak targets are pruned only here, when their event type is published.
                list.RemoveAll(o => !o.IsAlive);
                list = list.ToList();
            }

            foreach (var subscription in list)
                subscription.Invoke(payload);
        }

        private class Subscription
        {
            private readonly WeakReference weakTarget;
            private readonly object strongTarget;

            internal Subscription(Delegate action, bool useStrongReference)
            {
                Method = action.Method;

                // A static handler has no target, so it is kept as a null strong target and always
                // counts as alive.
                if (useStrongReference || action.Target == null)
                    strongTarget = action.Target;
                else
                    weakTarget = new WeakReference(action.Target);
            }

            internal MethodInfo Method { get; private set; }

            internal object Target
            {
                get { return weakTarget != null ? weakTarget.Target : strongTarget; }
            }

            internal bool IsAlive
            {
                get { return weakTarget == null || weakTarget.IsAlive; }
            }

            internal void Invoke(object payload)
            {
                var target = Target;

                // A weak target collected after pruning reads null and is skipped. Method.Invoke
                // wraps handler exceptions in TargetInvocationException, so one throwing handler
                // stops delivery to the rest.
                if (target != null || Method.IsStatic)
                    Method.Invoke(target, new object[] { payload });
            }
        }
    }

    public class DataChangedEvent<T>
    {
    }

    public class DataInsertedEvent<T>
    {
    }

    public class DataRemovedEvent<T>
    {
    }
}

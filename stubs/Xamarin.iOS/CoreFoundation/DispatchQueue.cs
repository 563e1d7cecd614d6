// Stand-in for Apple's Grand Central Dispatch queues (DispatchQueue, DispatchTime): the global queues run on the thread pool.
using System;
using System.Threading.Tasks;

namespace CoreFoundation
{
    public enum DispatchQueuePriority
    {
        High = 2, Default = 0, Low = -2, Background = -32768,
    }

    public struct DispatchTime
    {
        public static readonly DispatchTime Now = new DispatchTime(DateTime.MinValue);

        private DispatchTime(DateTime at) { At = at; }
        public DispatchTime(DispatchTime when, TimeSpan delta) : this((when.At == DateTime.MinValue ? DateTime.UtcNow : when.At) + delta) { }

        internal DateTime At { get; private set; }
    }

    public class DispatchQueue
    {
        private static readonly DispatchQueue global = new DispatchQueue();

        /// <summary>
        /// Every priority gets the same queue here; GCD keeps a separate global queue for each
        /// priority.
        /// </summary>
        public static DispatchQueue GetGlobalQueue(DispatchQueuePriority priority) { return global; }

        public void DispatchAfter(DispatchTime when, Action action)
        {
            var delay = when.At == DateTime.MinValue ? TimeSpan.Zero : when.At - DateTime.UtcNow;
            Task.Delay(delay > TimeSpan.Zero ? delay : TimeSpan.Zero).ContinueWith(_ => action());
        }
    }
}

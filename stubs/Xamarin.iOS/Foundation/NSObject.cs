// Stand-in for Apple's Foundation base object (NSObject) and the main-thread queue of the host.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Foundation
{
    public struct NSObjectFlag
    {
        public static readonly NSObjectFlag Empty;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string selector) { Selector = selector; }
        public string Selector { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute() { }
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, bool isWrapper) : this(name) { IsWrapper = isWrapper; }
        public string Name { get; set; }
        public bool IsWrapper { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class ProtocolAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute
    {
    }

    public class NSObject : IDisposable
    {
        private static int nextHandle;
        private readonly Dictionary<string, NSObject> values = new Dictionary<string, NSObject>();

        /// <summary>
        /// Handle is a number from a process-wide counter, not the address of a native object as in
        /// Xamarin.iOS.
        /// </summary>
        public NSObject() { Handle = new IntPtr(Interlocked.Increment(ref nextHandle)); }
        public NSObject(NSObjectFlag flag) : this() { }
        public NSObject(IntPtr handle) { Handle = handle == IntPtr.Zero ? new IntPtr(Interlocked.Increment(ref nextHandle)) : handle; }
        public NSObject(NSCoder coder) : this() { }

        public IntPtr Handle { get; private set; }
        public virtual string Description { get { return ToString(); } }

        /// <summary>
        /// Key-value coding: a value set for the key, else the public or outlet property of that name.
        /// </summary>
        public virtual NSObject ValueForKey(NSString key)
        {
            NSObject value;
            if (values.TryGetValue(key, out value))
                return value;

            var property = GetType().GetProperty(key.ToString(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (property != null && !property.GetMethod.IsPublic && property.GetCustomAttribute<OutletAttribute>() == null)
                property = null;
            // A key with no stored value and no readable property gives null here without calling
            // ValueForUndefinedKey, which Foundation calls and which by default throws there.
            return property != null ? FromObject(property.GetValue(this)) : null;
        }

        public virtual NSObject ValueForUndefinedKey(NSString key) { return null; }
        public virtual void EncodeTo(NSCoder coder) { }

        public virtual void SetValueForKey(NSObject value, NSString key)
        {
            // Keeps the value in a table of its own instead of setting a property of that name as
            // Foundation's key-value coding does; ValueForKey reads this table first, so the
            // property is shadowed, not changed.
            values[key] = value;
        }

        public void InvokeOnMainThread(Action action) { MainThread.Invoke(action); }
        public void BeginInvokeOnMainThread(Action action) { MainThread.BeginInvoke(action); }
        public static void InvokeInBackground(Action action) { ThreadPool.QueueUserWorkItem(_ => action()); }

        /// <summary>
        /// Wraps a .NET value: NSObjects as they are, strings as NSString, numbers, booleans and enums as NSNumber,
        /// other values as NSObjectValue.
        /// </summary>
        public static NSObject FromObject(object obj)
        {
            if (obj == null) return null;
            if (obj is NSObject) return (NSObject)obj;
            if (obj is string) return new NSString((string)obj);
            if (obj is Enum || (obj is IConvertible && Type.GetTypeCode(obj.GetType()) >= TypeCode.Boolean && Type.GetTypeCode(obj.GetType()) <= TypeCode.Decimal && !(obj is char)))
                return new NSNumber((IConvertible)obj);
            return new NSObjectValue(obj);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases nothing, as no native object stands behind Handle here.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>
    /// A boxed .NET value (number, date, ...).
    /// </summary>
    public class NSObjectValue : NSObject
    {
        public NSObjectValue(object value) { Value = value; }
        public object Value { get; private set; }
        public override string ToString() { return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// The main-thread queue that UIApplication.Main runs; work sent from another thread waits for it.
    /// </summary>
    public static class MainThread
    {
        private static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private static Thread mainThread;

        public static bool IsMainThread { get { return mainThread == null || Thread.CurrentThread == mainThread; } }

        public static void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }

            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                queue.Add(() => { try { action(); } catch (Exception ex) { error = ex; } finally { done.Set(); } });
                done.Wait();
                if (error != null)
                    throw new TargetInvocationException(error);
            }
        }

        public static void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        /// <summary>
        /// Runs queued work on the calling thread, which becomes the main thread, until the token is cancelled.
        /// </summary>
        public static void Run(CancellationToken token)
        {
            mainThread = Thread.CurrentThread;
            try
            {
                Action action;
                while (!token.IsCancellationRequested)
                    if (queue.TryTake(out action, 20))
                        action();
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Runs the work queued so far on the calling thread.
        /// </summary>
        public static void Drain()
        {
            Action action;
            while (queue.TryTake(out action))
                action();
        }
    }
}

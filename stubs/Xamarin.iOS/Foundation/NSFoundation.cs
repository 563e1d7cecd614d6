// Stand-in for Apple's smaller Foundation types (NSNumber, NSIndexSet, NSUserDefaults kept in memory, NSLocale,
// NSThread, NSUrlRequest, NSKeyedArchiver/Unarchiver, NSCalendarUnit, NSShadow).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using CoreGraphics;
using UIKit;

namespace Foundation
{
    public class NSNumber : NSObject
    {
        private readonly IConvertible value;

        public NSNumber(IConvertible value) { this.value = value; }

        public int Int32Value { get { return value.ToInt32(CultureInfo.InvariantCulture); } }

        public override string ToString() { return Convert.ToString(value is Enum ? (object)value.ToInt64(CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture); }
    }

    public class NSIndexSet : NSObject
    {
        private readonly SortedSet<nuint> indexes = new SortedSet<nuint>();

        public nuint Count { get { return (nuint)indexes.Count; } }

        public static NSIndexSet FromIndex(nint index) { var set = new NSIndexSet(); set.indexes.Add((nuint)index); return set; }

        public nuint[] ToArray() { var result = new nuint[indexes.Count]; indexes.CopyTo(result); return result; }
    }

    /// <summary>
    /// The app's settings, kept in memory for the life of the process.
    /// </summary>
    public class NSUserDefaults : NSObject
    {
        private readonly Dictionary<string, NSObject> store = new Dictionary<string, NSObject>();

        public static NSUserDefaults StandardUserDefaults { get; } = new NSUserDefaults();

        public string StringForKey(string defaultName) { lock (store) { NSObject v; return store.TryGetValue(defaultName, out v) && v != null ? v.ToString() : null; } }
        public void SetString(string value, string defaultName) { lock (store) store[defaultName] = value == null ? null : new NSString(value); }
    }

    public class NSLocale : NSObject
    {
        /// <summary>
        /// The user's languages, most preferred first; set by the caller, else the process's UI culture.
        /// </summary>
        public static string[] PreferredLanguages { get; set; } = new[] { CultureInfo.CurrentUICulture.Name.Length > 0 ? CultureInfo.CurrentUICulture.Name : "en" };
    }

    public class NSThread : NSObject
    {
        [ThreadStatic] private static NSThread current;

        public static NSThread Current { get { return current ?? (current = new NSThread()); } }
        /// <summary>
        /// Answers for the calling thread rather than for the thread this object was made on, and
        /// is true on every thread until MainThread.Run has started, where Foundation asks about
        /// the receiver's own thread.
        /// </summary>
        public bool IsMainThread { get { return MainThread.IsMainThread; } }
    }

    public class NSUrlRequest : NSObject
    {
        public NSUrlRequest(NSUrl url) { Url = url; }

        public NSUrl Url { get; private set; }
    }

    /// <summary>
    /// Archiving has the object encode itself (and the objects it encodes, in turn) and keeps that with the data;
    /// unarchiving builds new objects of the same classes through their NSCoder constructors.
    /// </summary>
    public class NSKeyedArchiver : NSCoder
    {
        internal static readonly ConditionalWeakTable<NSData, NSKeyedArchiver> Archives = new ConditionalWeakTable<NSData, NSKeyedArchiver>();

        private Type type;

        public static NSData ArchivedDataWithRootObject(NSObject root)
        {
            // The data holds only the root's handle bytes, while the archive sits in a weak table
            // keyed on this very NSData object; only that instance unarchives, and a copy or bytes
            // saved and read back give null, unlike Foundation's self-contained archives.
            var data = NSData.FromArray(BitConverter.GetBytes(root.Handle.ToInt64()));
            Archives.Add(data, Archive(root));
            return data;
        }

        public override void Encode(NSObject obj, string key) { base.Encode(obj == null || obj is NSObjectValue ? obj : Archive(obj), key); }

        private static NSKeyedArchiver Archive(NSObject obj)
        {
            var archive = new NSKeyedArchiver { type = obj.GetType() };
            obj.EncodeTo(archive);
            return archive;
        }

        internal NSObject Unarchive()
        {
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(NSCoder) }, null);
            return (NSObject)(ctor != null ? ctor.Invoke(new object[] { new NSKeyedUnarchiver(this) }) : Activator.CreateInstance(type, true));
        }
    }

    public class NSKeyedUnarchiver : NSCoder
    {
        private readonly NSKeyedArchiver archive;

        internal NSKeyedUnarchiver(NSKeyedArchiver archive) { this.archive = archive; }

        public override NSObject DecodeObject(string key) { var raw = archive.DecodeObject(key); var value = raw as NSKeyedArchiver; return value == null ? raw : value.Unarchive(); }

        public static NSObject UnarchiveObject(NSData data)
        {
            NSKeyedArchiver archive;
            return NSKeyedArchiver.Archives.TryGetValue(data, out archive) ? archive.Unarchive() : null;
        }
    }

    [Flags]
    public enum NSCalendarUnit : ulong
    {
        Era = 2, Year = 4, Month = 8, Day = 16, Hour = 32, Minute = 64, Second = 128, Week = 256,
    }

    public class NSShadow : NSObject
    {
        public UIColor ShadowColor { get; set; }
        public CGSize ShadowOffset { get; set; }
    }
}

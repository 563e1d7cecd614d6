// Stand-in for Apple's Foundation value types (NSString, NSIndexPath, NSDate, NSData, NSUrl, NSDictionary,
// NSError, NSBundle, NSCoder, NSSet, NSNumber, NSIndexSet).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
    public class NSString : NSObject
    {
        private readonly string value;

        public NSString(string value) { this.value = value ?? string.Empty; }
        /// <summary>
        /// A handle gives an empty string in this stub, unlike Xamarin.iOS, where the string is
        /// read from the native object behind the handle.
        /// </summary>
        public NSString(IntPtr handle) : base(handle) { value = string.Empty; }

        public nint Length { get { return value.Length; } }

        public static implicit operator string(NSString str) { return str == null ? null : str.value; }
        public static explicit operator NSString(string str) { return str == null ? null : new NSString(str); }

        public override string ToString() { return value; }
        public override bool Equals(object obj) { var other = obj as NSString; return other != null && other.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public static bool operator ==(NSString a, NSString b) { return ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b)); }
        public static bool operator !=(NSString a, NSString b) { return !(a == b); }
    }

    public class NSIndexPath : NSObject
    {
        private NSIndexPath(nint row, nint section) { Row = (int)row; Section = (int)section; }

        public int Row { get; private set; }
        public int Section { get; private set; }
        public int Item { get { return Row; } }
        public nint Length { get { return 2; } }

        public static NSIndexPath FromRowSection(nint row, nint section) { return new NSIndexPath(row, section); }
        public static NSIndexPath FromItemSection(nint item, nint section) { return new NSIndexPath(item, section); }

        public override bool Equals(object obj) { var other = obj as NSIndexPath; return other != null && other.Row == Row && other.Section == Section; }
        public override int GetHashCode() { return (int)Row ^ ((int)Section << 16); }
        public override string ToString() { return "[" + Section + ", " + Row + "]"; }
    }

    public class NSDate : NSObject
    {
        private static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public NSDate() : this(DateTime.UtcNow) { }
        private NSDate(DateTime utc) { Utc = utc; }

        internal DateTime Utc { get; private set; }

        public double SecondsSinceReferenceDate { get { return (Utc - ReferenceDate).TotalSeconds; } }
        public static NSDate Now { get { return new NSDate(); } }

        public static NSDate FromTimeIntervalSinceReferenceDate(double seconds) { return new NSDate(ReferenceDate.AddSeconds(seconds)); }

        public static explicit operator DateTime(NSDate date) { return date.Utc; }
        public static explicit operator NSDate(DateTime date) { return new NSDate(date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc)); }
    }

    public class NSData : NSObject
    {
        private readonly byte[] bytes;

        private NSData(byte[] source)
        {
            bytes = GC.AllocateArray<byte>(source.Length, pinned: true);
            source.CopyTo(bytes, 0);
        }

        public nuint Length { get { return (nuint)bytes.Length; } }
        public IntPtr Bytes { get { return System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(bytes, 0); } }

        public static NSData FromArray(byte[] buffer) { return new NSData(buffer); }
        public static NSData FromFile(string path) { return System.IO.File.Exists(path) ? new NSData(System.IO.File.ReadAllBytes(path)) : null; }

        public byte[] ToArray() { return (byte[])bytes.Clone(); }
        public override string ToString() { return System.Text.Encoding.UTF8.GetString(bytes); }
    }

    public class NSUrl : NSObject
    {
        public NSUrl(string url) { AbsoluteString = url; }

        public string AbsoluteString { get; private set; }
        public string Path { get { Uri uri; return Uri.TryCreate(AbsoluteString, UriKind.Absolute, out uri) ? uri.LocalPath : AbsoluteString; } }
        public string Scheme { get { var i = AbsoluteString.IndexOf(':'); return i > 0 ? AbsoluteString.Substring(0, i) : null; } }

        /// <summary>
        /// Only absolute URIs give a URL in this stub; Apple's NSURL also accepts relative strings
        /// such as a bare file name.
        /// </summary>
        public static NSUrl FromString(string url) { Uri uri; return Uri.TryCreate(url, UriKind.Absolute, out uri) ? new NSUrl(url) : null; }
        public static NSUrl FromFilename(string path) { return new NSUrl(new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri); }

        public override string ToString() { return AbsoluteString; }
    }

    public class NSDictionary : NSObject
    {
        protected readonly Dictionary<NSObject, NSObject> items = new Dictionary<NSObject, NSObject>();

        public NSDictionary() { }

        public nuint Count { get { return (nuint)items.Count; } }
        public NSObject[] Keys { get { return items.Keys.ToArray(); } }
        public NSObject[] Values { get { return items.Values.ToArray(); } }

        public NSObject this[NSObject key] { get { NSObject value; return key != null && items.TryGetValue(key, out value) ? value : null; } set { items[key] = value; } }

        public bool ContainsKey(NSObject key) { return items.ContainsKey(key); }
        public NSObject ObjectForKey(NSObject key) { return this[key]; }
        public override NSObject ValueForKey(NSString key) { return this[key]; }

        public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
        {
            var dictionary = new NSDictionary();
            // Lengths are not compared in this stub: surplus objects are ignored and too few throw
            // IndexOutOfRangeException, whereas Xamarin.iOS throws ArgumentException on any
            // mismatch.
            for (var i = 0; i < keys.Length; i++)
                dictionary.items[keys[i]] = objects[i];
            return dictionary;
        }

        public static NSDictionary FromObjectAndKey(NSObject obj, NSObject key) { return FromObjectsAndKeys(new[] { obj }, new[] { key }); }
    }

    public class NSMutableDictionary : NSDictionary
    {
        public void Add(NSObject key, NSObject value) { items[key] = value; }
        public void Remove(NSObject key) { items.Remove(key); }
    }

    public class NSError : NSObject
    {
        public NSError(NSString domain, nint code) { Domain = domain; Code = code; }

        public string Domain { get; private set; }
        public nint Code { get; private set; }
        /// <summary>
        /// This stub builds the text from domain and code; Apple's comes from the error's user info
        /// or a system message.
        /// </summary>
        public string LocalizedDescription { get { return Domain + " error " + Code; } }
        public override string Description { get { return "Error Domain=" + Domain + " Code=" + Code + " \"" + LocalizedDescription + "\""; } }
    }

    public class NSSet : NSObject
    {
        private readonly NSObject[] objects;

        /// <summary>
        /// Duplicates are kept and counted here, unlike NSSet, which holds each equal object once.
        /// </summary>
        public NSSet(params NSObject[] objects) { this.objects = objects; }

        public nuint Count { get { return (nuint)objects.Length; } }
        public NSObject AnyObject { get { return objects.FirstOrDefault(); } }
        public T[] ToArray<T>() where T : NSObject { return objects.OfType<T>().ToArray(); }
    }

    /// <summary>
    /// Keeps the objects encoded under their keys.
    /// </summary>
    public class NSCoder : NSObject
    {
        private readonly Dictionary<string, NSObject> encoded = new Dictionary<string, NSObject>();

        public virtual void Encode(NSObject obj, string key) { encoded[key] = obj; }
        public virtual NSObject DecodeObject(string key) { NSObject value; return encoded.TryGetValue(key, out value) ? value : null; }
    }

    public class NSBundle : NSObject
    {
        private static readonly NSBundle main = new NSBundle();

        public static NSBundle MainBundle { get { return main; } }

        public string BundlePath { get { return AppContext.BaseDirectory; } }

        // The keys and values of the app's Info.plist, as the app declares them.
        public NSDictionary InfoDictionary { get; } = new NSDictionary();
        /// <summary>
        /// InfoDictionary starts empty and nothing fills it from Info.plist, so every key gives
        /// null until a caller adds it.
        /// </summary>
        public NSObject ObjectForInfoDictionary(string key) { return InfoDictionary[new NSString(key)]; }
        public string ResourcePath { get { return AppContext.BaseDirectory; } }

        public string PathForResource(string name, string ofType)
        {
            var path = System.IO.Path.Combine(ResourcePath, string.IsNullOrEmpty(ofType) ? name : name + "." + ofType);
            return System.IO.File.Exists(path) ? path : null;
        }
    }
}

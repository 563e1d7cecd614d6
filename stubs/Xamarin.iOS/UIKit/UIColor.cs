// Stand-in for Apple's UIKit colour, font, image and edge-inset types. Images keep their encoded bytes and pixel
// size (read from PNG, JPEG or GIF headers); images drawn in an image context are blank and encode as blank PNGs.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit
{
    public class UIColor : NSObject
    {
        public UIColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { R = red; G = green; B = blue; A = alpha; }

        public nfloat R { get; private set; }
        public nfloat G { get; private set; }
        public nfloat B { get; private set; }
        public nfloat A { get; private set; }
        public CGColor CGColor { get { return new CGColor(R, G, B, A); } }

        public static UIColor Clear { get { return new UIColor(0, 0, 0, 0); } }
        public static UIColor White { get { return new UIColor(1, 1, 1, 1); } }
        public static UIColor Black { get { return new UIColor(0, 0, 0, 1); } }
        public static UIColor Gray { get { return new UIColor(0.5f, 0.5f, 0.5f, 1); } }
        public static UIColor LightGray { get { return new UIColor(2 / 3f, 2 / 3f, 2 / 3f, 1); } }
        public static UIColor DarkGray { get { return new UIColor(1 / 3f, 1 / 3f, 1 / 3f, 1); } }
        public static UIColor Red { get { return new UIColor(1, 0, 0, 1); } }
        public static UIColor Green { get { return new UIColor(0, 1, 0, 1); } }
        public static UIColor Blue { get { return new UIColor(0, 0, 1, 1); } }
        public static UIColor Magenta { get { return new UIColor(1, 0, 1, 1); } }
        public static UIColor Orange { get { return new UIColor(1, 0.5f, 0, 1); } }
        public static UIColor Purple { get { return new UIColor(0.5f, 0, 0.5f, 1); } }

        public static UIColor FromRGB(nfloat red, nfloat green, nfloat blue) { return new UIColor(red, green, blue, 1); }
        public static UIColor FromRGB(int red, int green, int blue) { return new UIColor(red / 255f, green / 255f, blue / 255f, 1); }
        public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) { return new UIColor(red, green, blue, alpha); }
        public static UIColor FromRGBA(byte red, byte green, byte blue, byte alpha) { return new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f); }
        public static UIColor FromWhiteAlpha(nfloat white, nfloat alpha) { return new UIColor(white, white, white, alpha); }

        public UIColor ColorWithAlpha(nfloat alpha) { return new UIColor(R, G, B, alpha); }

        public override bool Equals(object obj) { var c = obj as UIColor; return c != null && c.R == R && c.G == G && c.B == B && c.A == A; }
        public override int GetHashCode() { return R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode(); }
    }

    public class UIFont : NSObject
    {
        private UIFont(string name, nfloat size) { Name = name; PointSize = size; }

        public string Name { get; private set; }
        public nfloat PointSize { get; private set; }
        /// <summary>
        /// Line height here is a fixed 1.2 times the point size for every font, whereas UIKit takes
        /// it from the font's own metrics.
        /// </summary>
        public nfloat LineHeight { get { return PointSize * 1.2f; } }

        public static UIFont SystemFontOfSize(nfloat size) { return new UIFont("System", size); }
        public static UIFont BoldSystemFontOfSize(nfloat size) { return new UIFont("System-Bold", size); }
        /// <summary>
        /// Any name gives a font here, whereas UIKit gives null for a name that matches no
        /// installed font.
        /// </summary>
        public static UIFont FromName(string name, nfloat size) { return new UIFont(name, size); }

    }

    public class UIImage : NSObject
    {
        private byte[] data;

        public UIImage() { }
        public UIImage(CGSize size) { Size = size; }
        public UIImage(string filename) { Read(File.Exists(filename) ? File.ReadAllBytes(filename) : null); }

        public virtual CGSize Size { get; private set; }
        public virtual nfloat CurrentScale { get; private set; } = 1;
        public virtual UIEdgeInsets CapInsets { get; private set; }

        public static UIImage LoadFromData(NSData data) { var image = new UIImage(); return data != null && image.Read(data.ToArray()) ? image : null; }
        public static UIImage FromFile(string filename) { return File.Exists(filename) ? LoadFromData(NSData.FromFile(filename)) : null; }

        // A bundle image by name: the file itself, else its .png, @2x or @3x variant.
        public static UIImage FromBundle(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var dir = NSBundle.MainBundle.ResourcePath;
            var stem = Path.HasExtension(name) ? Path.ChangeExtension(name, null) : name;
            var ext = Path.HasExtension(name) ? Path.GetExtension(name) : ".png";
            foreach (var candidate in new[] { name, stem + ext, stem + "@2x" + ext, stem + "@3x" + ext })
            {
                var path = Path.Combine(dir, candidate);
                // An @2x or @3x file found here still loads with scale 1 and a Size in pixels,
                // whereas UIKit reads that suffix as the scale and reports Size in points.
                if (File.Exists(path)) return FromFile(path);
            }
            return null;
        }

        private bool Read(byte[] bytes)
        {
            var size = PixelSize(bytes);
            if (size == null) return false;
            data = bytes;
            Size = size.Value;
            return true;
        }

        private static CGSize? PixelSize(byte[] b)
        {
            if (b == null || b.Length < 24) return null;
            if (b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                return new CGSize(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
            if (b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
                return new CGSize(b[6] | b[7] << 8, b[8] | b[9] << 8);
            if (b[0] == 0xFF && b[1] == 0xD8)
                for (var i = 2; i + 9 < b.Length && b[i] == 0xFF; i += 2 + (b[i + 2] << 8 | b[i + 3]))
                    if (b[i + 1] >= 0xC0 && b[i + 1] <= 0xCF && b[i + 1] != 0xC4 && b[i + 1] != 0xC8 && b[i + 1] != 0xCC)
                        return new CGSize(b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6]);
            return null;
        }

        /// <summary>
        /// Scaling gives a blank image of the new size here, whereas UIKit redraws the source
        /// pixels at that size.
        /// </summary>
        public virtual UIImage Scale(CGSize newSize) { return new UIImage(newSize); }
        public virtual UIImage CreateResizableImage(UIEdgeInsets capInsets) { return CreateResizableImage(capInsets, UIImageResizingMode.Tile); }
        public virtual UIImage CreateResizableImage(UIEdgeInsets capInsets, UIImageResizingMode resizingMode)
        {
            return new UIImage { data = data, Size = Size, CurrentScale = CurrentScale, CapInsets = capInsets };
        }

        /// <summary>
        /// Both Draw overloads do nothing here, whereas UIKit draws the image into the current
        /// graphics context.
        /// </summary>
        public virtual void Draw(CGRect rect) { }
        public virtual void Draw(CGPoint point) { }

        public NSData AsPNG()
        {
            // Only bytes that were read as PNG come back unchanged. A JPEG, GIF or blank image
            // encodes as a blank PNG here, whereas UIKit encodes the image's real pixels.
            if (data != null && data[0] == 0x89) return NSData.FromArray(data);
            return NSData.FromArray(BlankPng(Math.Max(1, (int)(Size.Width * CurrentScale)), Math.Max(1, (int)(Size.Height * CurrentScale))));
        }


        private static byte[] BlankPng(int width, int height)
        {
            var raw = new byte[(width * 4 + 1) * height];
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw, 0, raw.Length);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte[] BigEndian(int value) { return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        private static void Chunk(Stream s, string type, byte[] body)
        {
            var typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            s.Write(BigEndian(body.Length), 0, 4);
            s.Write(typed, 0, typed.Length);
            s.Write(BigEndian((int)Crc(typed)), 0, 4);
        }

        private static uint Crc(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }

        internal static UIImage Blank(CGSize size, nfloat scale) { return new UIImage(size) { CurrentScale = scale }; }
    }

    public struct UIEdgeInsets
    {
        public static readonly UIEdgeInsets Zero;

        public nfloat Top, Left, Bottom, Right;

        public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
    }

    // Image contexts: drawing leaves no marks, the image taken from one is blank at the context's size and scale.
    public static class UIGraphics
    {
        [ThreadStatic] private static Stack<Tuple<CGSize, nfloat, CGContext>> contexts;

        private static Stack<Tuple<CGSize, nfloat, CGContext>> Contexts { get { return contexts ?? (contexts = new Stack<Tuple<CGSize, nfloat, CGContext>>()); } }

        public static void BeginImageContext(CGSize size) { BeginImageContextWithOptions(size, false, 1); }
        public static void BeginImageContextWithOptions(CGSize size, bool opaque, nfloat scale) { Contexts.Push(Tuple.Create(size, scale == 0 ? UIScreen.MainScreen.Scale : scale, new CGContext())); }
        public static CGContext GetCurrentContext() { return Contexts.Count > 0 ? Contexts.Peek().Item3 : null; }
        public static UIImage GetImageFromCurrentImageContext() { return Contexts.Count > 0 ? UIImage.Blank(Contexts.Peek().Item1, Contexts.Peek().Item2) : null; }
        public static void EndImageContext() { if (Contexts.Count > 0) Contexts.Pop(); }
    }

    public class UIBezierPath : NSObject
    {
        private UIBezierPath(CGRect rect) { CGPath = new CGPath(); CGPath.AddRect(rect); }

        public CGPath CGPath { get; private set; }
        public CGRect Bounds { get { return CGPath.BoundingBox; } }

        /// <summary>
        /// Both overloads ignore the corner radius and corners and build a plain rectangle, unlike
        /// UIKit, whose path has rounded corners.
        /// </summary>
        public static UIBezierPath FromRoundedRect(CGRect rect, nfloat cornerRadius) { return new UIBezierPath(rect); }
        public static UIBezierPath FromRoundedRect(CGRect rect, UIRectCorner corners, CGSize radii) { return new UIBezierPath(rect); }

        /// <summary>
        /// AddClip and Fill do nothing here, whereas UIKit clips or fills the current graphics
        /// context with the path.
        /// </summary>
        public void AddClip() { }
        public void Fill() { }
    }
}

// Stand-in for Apple's UIKit colour, font, image and edge-inset types.
using System;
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

        public static UIColor Clear { get { return new UIColor(0, 0, 0, 0); } }
        public static UIColor White { get { return new UIColor(1, 1, 1, 1); } }
        public static UIColor Black { get { return new UIColor(0, 0, 0, 1); } }

        public static UIColor FromRGBA(nfloat red, nfloat green, nfloat blue, nfloat alpha) { return new UIColor(red, green, blue, alpha); }
        public static UIColor FromRGBA(byte red, byte green, byte blue, byte alpha) { return new UIColor(red / 255f, green / 255f, blue / 255f, alpha / 255f); }

        public override bool Equals(object obj) { var c = obj as UIColor; return c != null && c.R == R && c.G == G && c.B == B && c.A == A; }
        public override int GetHashCode() { return R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode(); }
    }

    public class UIFont : NSObject
    {
        private UIFont(string name, nfloat size) { Name = name; PointSize = size; }

        public string Name { get; private set; }
        public nfloat PointSize { get; private set; }

        public static UIFont SystemFontOfSize(nfloat size) { return new UIFont("System", size); }
        public static UIFont BoldSystemFontOfSize(nfloat size) { return new UIFont("System-Bold", size); }
        public static UIFont FromName(string name, nfloat size) { return new UIFont(name, size); }
    }

    public class UIImage : NSObject
    {
        public UIImage() { }
        public UIImage(CGSize size) { Size = size; }

        public virtual CGSize Size { get; private set; }
    }

    public struct UIEdgeInsets
    {
        public static readonly UIEdgeInsets Zero;

        public nfloat Top, Left, Bottom, Right;

        public UIEdgeInsets(nfloat top, nfloat left, nfloat bottom, nfloat right) { Top = top; Left = left; Bottom = bottom; Right = right; }
    }
}

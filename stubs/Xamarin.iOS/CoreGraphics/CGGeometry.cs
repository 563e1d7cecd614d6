// Stand-in for Apple's CoreGraphics geometry types (CGRect, CGPoint, CGSize, CGAffineTransform).
using System;

namespace CoreGraphics
{
    public struct CGPoint
    {
        public static readonly CGPoint Empty;

        public nfloat X;
        public nfloat Y;

        public CGPoint(nfloat x, nfloat y) { X = x; Y = y; }
        public CGPoint(double x, double y) : this((nfloat)x, (nfloat)y) { }

        public bool IsEmpty { get { return X == 0 && Y == 0; } }

        public static bool operator ==(CGPoint a, CGPoint b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(CGPoint a, CGPoint b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is CGPoint && this == (CGPoint)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
        public override string ToString() { return "{" + X + ", " + Y + "}"; }
    }

    public struct CGSize
    {
        public static readonly CGSize Empty;

        public nfloat Width;
        public nfloat Height;

        public CGSize(nfloat width, nfloat height) { Width = width; Height = height; }
        public CGSize(double width, double height) : this((nfloat)width, (nfloat)height) { }

        public bool IsEmpty { get { return Width == 0 && Height == 0; } }

        public static bool operator ==(CGSize a, CGSize b) { return a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(CGSize a, CGSize b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is CGSize && this == (CGSize)obj; }
        public override int GetHashCode() { return Width.GetHashCode() ^ Height.GetHashCode(); }
        public override string ToString() { return "{" + Width + ", " + Height + "}"; }
    }

    public struct CGRect
    {
        public static readonly CGRect Empty;

        private CGPoint location;
        private CGSize size;

        public CGRect(CGPoint location, CGSize size) { this.location = location; this.size = size; }
        public CGRect(nfloat x, nfloat y, nfloat width, nfloat height) : this(new CGPoint(x, y), new CGSize(width, height)) { }
        public CGRect(double x, double y, double width, double height) : this((nfloat)x, (nfloat)y, (nfloat)width, (nfloat)height) { }

        public CGPoint Location { get { return location; } set { location = value; } }
        public CGSize Size { get { return size; } set { size = value; } }
        public nfloat X { get { return location.X; } set { location.X = value; } }
        public nfloat Y { get { return location.Y; } set { location.Y = value; } }
        public nfloat Width { get { return size.Width; } set { size.Width = value; } }
        public nfloat Height { get { return size.Height; } set { size.Height = value; } }
        public nfloat Left { get { return X; } }
        public nfloat Top { get { return Y; } }
        public nfloat Right { get { return X + Width; } }
        public nfloat Bottom { get { return Y + Height; } }
        public bool IsEmpty { get { return Width <= 0 || Height <= 0; } }

        public nfloat GetMinX() { return X; }
        public nfloat GetMinY() { return Y; }
        public nfloat GetMidX() { return X + Width / 2; }
        public nfloat GetMidY() { return Y + Height / 2; }
        public nfloat GetMaxX() { return X + Width; }
        public nfloat GetMaxY() { return Y + Height; }

        public bool Contains(CGPoint point)
        {
            return point.X >= X && point.X < Right && point.Y >= Y && point.Y < Bottom;
        }

        public bool IntersectsWith(CGRect rect)
        {
            return rect.X < Right && X < rect.Right && rect.Y < Bottom && Y < rect.Bottom;
        }

        public CGRect Inset(nfloat dx, nfloat dy)
        {
            // Apple's CGRectInset returns a null rectangle when the result would have a negative
            // width or height, but this stub just subtracts, so an inset of 6 on a width of 10
            // gives a width of -2.
            return new CGRect(X + dx, Y + dy, Width - 2 * dx, Height - 2 * dy);
        }

        public static bool operator ==(CGRect a, CGRect b) { return a.location == b.location && a.size == b.size; }
        public static bool operator !=(CGRect a, CGRect b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is CGRect && this == (CGRect)obj; }
        public override int GetHashCode() { return location.GetHashCode() ^ size.GetHashCode(); }
        public override string ToString() { return "{" + location + ", " + size + "}"; }
    }

    public struct CGAffineTransform
    {
        public nfloat xx, yx, xy, yy, x0, y0;

        public CGAffineTransform(nfloat xx, nfloat yx, nfloat xy, nfloat yy, nfloat x0, nfloat y0)
        {
            this.xx = xx; this.yx = yx; this.xy = xy; this.yy = yy; this.x0 = x0; this.y0 = y0;
        }

        public bool IsIdentity { get { return xx == 1 && yx == 0 && xy == 0 && yy == 1 && x0 == 0 && y0 == 0; } }

        public static CGAffineTransform MakeIdentity() { return new CGAffineTransform(1, 0, 0, 1, 0, 0); }
        public static CGAffineTransform MakeScale(nfloat sx, nfloat sy) { return new CGAffineTransform(sx, 0, 0, sy, 0, 0); }
        public static CGAffineTransform MakeTranslation(nfloat tx, nfloat ty) { return new CGAffineTransform(1, 0, 0, 1, tx, ty); }

        public static CGAffineTransform MakeRotation(nfloat angle)
        {
            var cos = (nfloat)Math.Cos(angle);
            var sin = (nfloat)Math.Sin(angle);
            return new CGAffineTransform(cos, sin, -sin, cos, 0, 0);
        }
    }
}

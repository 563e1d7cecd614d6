// Stand-in for Apple's CoreGraphics colour, path and drawing context (CGColor, CGPath, CGContext): they keep their values and draw nothing.
using System;

namespace CoreGraphics
{
    public class CGColor
    {
        public CGColor(nfloat red, nfloat green, nfloat blue, nfloat alpha) { Components = new[] { red, green, blue, alpha }; }

        public nfloat[] Components { get; private set; }
        public nfloat Alpha { get { return Components[3]; } }
    }

    public class CGPath
    {
        public CGRect BoundingBox { get; private set; }

        /// <summary>
        /// Only the running bounding box is kept, so the rectangles themselves are lost; a real
        /// path keeps each one as its own subpath.
        /// </summary>
        public void AddRect(CGRect rect)
        {
            var box = BoundingBox;
            if (box.IsEmpty) { BoundingBox = rect; return; }
            var x = Math.Min((double)box.X, (double)rect.X);
            var y = Math.Min((double)box.Y, (double)rect.Y);
            BoundingBox = new CGRect(x, y, Math.Max((double)box.Right, (double)rect.Right) - x, Math.Max((double)box.Bottom, (double)rect.Bottom) - y);
        }
    }

    public class CGContext : IDisposable
    {
        public nfloat LineWidth { get; private set; } = 1;
        public CGColor FillColor { get; private set; }
        public CGPoint CurrentPoint { get; private set; }

        public void SetLineWidth(nfloat width) { LineWidth = width; }
        public void SetFillColor(CGColor color) { FillColor = color; }
        public void MoveTo(nfloat x, nfloat y) { CurrentPoint = new CGPoint(x, y); }
        public void AddLineToPoint(nfloat x, nfloat y) { CurrentPoint = new CGPoint(x, y); }
        public void StrokePath() { }
        public void FillRect(CGRect rect) { }
        public void Dispose() { }
    }
}

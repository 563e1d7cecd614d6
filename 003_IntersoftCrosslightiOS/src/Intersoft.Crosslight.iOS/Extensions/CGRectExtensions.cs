/*
 * Each method returns a copy of a CGRect with one of left, top, width or height replaced and the
 * other three kept. CGRect is a struct, so the receiver is unchanged and callers must use the
 * result, e.g. rect = rect.SetWidth(100).
 */
using System;
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
    public static class CGRectExtensions
    {
        public static CGRect SetLeft(this CGRect rect, nfloat left)
        {
            return new CGRect(left, rect.Top, rect.Width, rect.Height);
        }

        public static CGRect SetTop(this CGRect rect, nfloat top)
        {
            return new CGRect(rect.Left, top, rect.Width, rect.Height);
        }

        public static CGRect SetWidth(this CGRect rect, nfloat width)
        {
            return new CGRect(rect.Left, rect.Top, width, rect.Height);
        }

        public static CGRect SetHeight(this CGRect rect, nfloat height)
        {
            return new CGRect(rect.Left, rect.Top, rect.Width, height);
        }
    }
}

/*
 * Edge positions for presentation, plus editing option flags that can be combined.
 */
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public enum EdgePresentationPosition
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// The flag values are 1, 4, 8 and 16, so AllowEditing | AllowReorder is 12. No member has the
    /// value 0 or 2.
    /// </summary>
    [Flags]
    public enum EditingOptions
    {
        Default = 1,
        AllowEditing = 4,
        AllowReorder = 8,
        AllowMultipleSelection = 16
    }
}

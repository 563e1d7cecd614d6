/*
 * Animation styles for a drawer: slide, slide with parallax, or scale.
 */
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public enum DrawerAnimationKind
    {
        Slide,
        SlideParallax,
        Scale
    }
}

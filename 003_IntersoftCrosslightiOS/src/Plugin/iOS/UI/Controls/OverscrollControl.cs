/*
 * Static views adjust their frame to a scroll content offset, starting from an initial position.
 */
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface IStaticView
    {
        void AdjustFrame(CGPoint contentOffset);
        void SetInitialPosition(CGPoint position);
    }
}

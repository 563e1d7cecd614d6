/*
 * A composite part exposes its view and lays that view out within a given frame.
 */
using CoreGraphics;
using UIKit;
using Foundation;
using Intersoft.Crosslight.Forms;

namespace Intersoft.Crosslight.iOS
{
    public interface ICompositePart
    {
        UIView GetView();

        void LayoutView (CGRect frame);
    }
}

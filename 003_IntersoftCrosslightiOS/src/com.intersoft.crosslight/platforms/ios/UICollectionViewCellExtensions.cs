/*
 * Shows or hides a cell's subview named "CheckmarkAccessory", optionally with a 0.1-second fade.
 * It does nothing when that subview is missing or already in the requested state.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public static class UICollectionViewCellExtensions
    {
        public static void SetCheckmarkAccessory(this UICollectionViewCell cell, bool isVisible, bool isAnimated)
        {
            UIView checkmarkView = cell.FindName<UIView>("CheckmarkAccessory");

            if (checkmarkView == null)
                return;

            if (checkmarkView.Hidden == !isVisible)
                return;

            if (!isAnimated)
            {
                checkmarkView.Hidden = !isVisible;

                return;
            }

            // A fade-in starts transparent, and the view is unhidden first so the fade can be
            // seen. Hidden is set only on completion, so a fade-out ends hidden.
            if (isVisible)
                checkmarkView.Alpha = 0;

            checkmarkView.Hidden = false;

            UIView.Animate(0.1, () =>
            {
                checkmarkView.Alpha = isVisible ? 1 : 0;
            }, () =>
            {
                // This code is executed on completion of the animation.

                checkmarkView.Hidden = !isVisible;
            });
        }
    }
}

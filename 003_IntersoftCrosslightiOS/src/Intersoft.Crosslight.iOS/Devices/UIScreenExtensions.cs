/*
 * Returns the application frame's width or height, swapping the two whenever the status-bar
 * orientation is not portrait.
 */
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public static class UIScreenExtensions
    {
        public static float GetScreenWidth(this UIScreen screen)
        {
            // Any non-portrait orientation takes the swapped dimension, so a 320×460 frame in
            // landscape gives a width of 460.
            return UIDevice.CurrentDevice.IsPortraitOrientation() ? (float)screen.ApplicationFrame.Width : (float)screen.ApplicationFrame.Height;
        }

        public static float GetScreenHeight(this UIScreen screen)
        {
            return UIDevice.CurrentDevice.IsPortraitOrientation() ? (float)screen.ApplicationFrame.Height : (float)screen.ApplicationFrame.Width;
        }
    }
}

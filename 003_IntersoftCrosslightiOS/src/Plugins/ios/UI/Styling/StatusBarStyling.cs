/*
 * Status bar content colour choices and the modes for transitioning the status bar.
 */
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public enum StatusBarContentStyle
    {
        Light,
        Dark
    }

    public enum StatusBarTransitionMode
    {
        TranslucentBlack,
        TranslucentBlur,
        AnimateColor,
        Simple
    }
}

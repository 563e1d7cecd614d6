/*
 * Exposes whether a view blurs and with which style, plus background blur styles that include a
 * tint colour.
 */
using CoreGraphics;
using UIKit;

namespace Intersoft.Crosslight.iOS
{
    public interface ISupportVisualEffect
    {
        bool EnableBlurEffect { get; }
        UIBlurEffectStyle BlurEffectStyle { get; }
    }

    public enum BlurBackgroundStyle
    {
        Light,
        Dark,
        TintColor
    }
}

/*
 * Enums for rounded button content (title, subtitle, image) and fill style; Default aliases Fill.
 */
using CoreGraphics;

namespace Intersoft.Crosslight.iOS
{
    public enum RoundedButtonContentStyle
    {
        Title,
        Subtitle,
        Image
    }

    public enum RoundedButtonStyle
    {
        Fill,
        Translucent,
        Default = Fill
    }
}

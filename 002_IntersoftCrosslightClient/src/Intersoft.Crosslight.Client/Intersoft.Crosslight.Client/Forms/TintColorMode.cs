/*
 * Tint modes; Text and Background alias TextColor (1) and BackgroundColor (2).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum TintColorMode
    {
        Disabled,
        TextColor,
        BackgroundColor,
        Text = TextColor,
        Background = BackgroundColor
    }
}

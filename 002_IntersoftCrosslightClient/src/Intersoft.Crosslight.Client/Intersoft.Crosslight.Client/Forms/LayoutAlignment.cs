/*
 * Alignment values; Default aliases Auto (0), so Left continues at 1 and Right at 2.
 */
namespace Intersoft.Crosslight.Forms
{
    public enum LayoutAlignment
    {
        Auto,
        Default = Auto,
        Left,
        Right
    }
}

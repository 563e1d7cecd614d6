/*
 * Text alignments: Left (0), Center (1) and Right (2).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }
}

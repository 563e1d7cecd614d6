/*
 * Horizontal alignment choices: Auto (0), Left (1), Center (2) and Right (3).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ControlHorizontalAlignment
    {
        Auto,
        Left,
        Center,
        Right
    }
}

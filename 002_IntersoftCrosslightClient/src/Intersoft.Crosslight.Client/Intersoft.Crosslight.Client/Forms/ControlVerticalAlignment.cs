/*
 * Vertical alignment choices: Auto (0), Top (1), Middle (2) and Bottom (3).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum ControlVerticalAlignment
    {
        Auto,
        Top,
        Middle,
        Bottom
    }
}

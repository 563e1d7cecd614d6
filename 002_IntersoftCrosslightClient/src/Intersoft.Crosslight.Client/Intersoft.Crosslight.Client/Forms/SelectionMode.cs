/*
 * Selection modes: Single (0) and Multiple (1).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum SelectionMode
    {
        Single,
        Multiple
    }
}

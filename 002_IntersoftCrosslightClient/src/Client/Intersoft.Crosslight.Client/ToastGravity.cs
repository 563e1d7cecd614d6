/*
 * Names three toast positions: Top (0), Center (1) and Bottom (2).
 */
namespace Intersoft.Crosslight
{
    public enum ToastGravity
    {
        Top,
        Center,
        Bottom
    }
}

/*
 * Side of a drawer, taken by IDrawerViewModel's Open and reported by OpenedDrawer.
 */
namespace Intersoft.Crosslight
{
    public enum DrawerSide
    {
        Left,
        Right
    }
}

/*
 * Navigation target kinds: Auto, Self, Detail, Dialog and Forward, numbered 0 to 4.
 */
namespace Intersoft.Crosslight
{
    public enum NavigationTargetKind
    {
        Auto,
        Self,
        Detail,
        Dialog,
        Forward
    }
}

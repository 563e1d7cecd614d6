/*
 * BindingContext starts at Unitialized, Initialize sets Attached, Dispose sets Detached.
 */
namespace Intersoft.Crosslight
{
    public enum BindingState
    {
        Unitialized,
        Attached,
        Detached
    }
}

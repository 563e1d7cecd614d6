/*
 * Cancel button visibility choices; Default shares the underlying value of Auto.
 */
namespace Intersoft.Crosslight.iOS
{
    public enum CancelButtonVisibility
    {
        Auto,
        Never,
        Always,
        WhenEdit,
        Default = Auto
    }
}

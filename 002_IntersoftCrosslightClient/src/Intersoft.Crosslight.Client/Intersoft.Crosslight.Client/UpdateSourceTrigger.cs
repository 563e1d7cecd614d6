/*
 * Source update triggers, numbered from Default (0) through OnValidation (4).
 */
namespace Intersoft.Crosslight
{
    public enum UpdateSourceTrigger
    {
        Default,
        PropertyChanged,
        LostFocus,
        Explicit,
        OnValidation
    }
}

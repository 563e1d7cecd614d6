/*
 * Binding modes; BindingContext evaluates a copy with OneTime for one-off reads.
 */
namespace Intersoft.Crosslight
{
    public enum BindingMode
    {
        OneWay,
        TwoWay,
        OneTime
    }
}

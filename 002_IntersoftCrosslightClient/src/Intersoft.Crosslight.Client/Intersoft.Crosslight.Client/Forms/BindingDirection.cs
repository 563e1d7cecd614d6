/*
 * Lists the two binding directions, OneWay (0) and TwoWay (1).
 */
namespace Intersoft.Crosslight.Forms
{
    public enum BindingDirection
    {
        OneWay,
        TwoWay
    }
}

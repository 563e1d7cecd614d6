/*
 * Device kinds; Smartphone and Mobile alias Phone, and PadDevice aliases Tablet.
 */
namespace Intersoft.Crosslight
{
    public enum DeviceKind
    {
        Phone,
        Smartphone = Phone,
        Mobile = Phone,
        Tablet,
        PadDevice = Tablet,
        Watch
    }
}

/*
 * Exposes a read-only mobile service for device features.
 */
namespace Intersoft.Crosslight
{
    public interface ISupportMobileService
    {
        IMobileService MobileService { get; }
    }
}

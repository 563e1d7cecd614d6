/*
 * Connection type filter: Any (0), WiFi (1) or WWAN (2).
 */
namespace Intersoft.Crosslight
{
    public enum NetworkConnectionType
    {
        Any,
        WiFi,
        WWAN
    }
}

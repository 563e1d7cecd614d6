/*
 * Connection states: NoConnection (0), WiFi (1), WWAN (2) and WiFiAndWWAN (3).
 */
namespace Intersoft.Crosslight
{
    public enum NetworkConnectionStatus
    {
        NoConnection,
        WiFi,
        WWAN,
        WiFiAndWWAN
    }
}

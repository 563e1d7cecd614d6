/*
 * Reachability states: NotReachable (0), ViaWiFi (1) and ViaWWAN (2).
 */
namespace Intersoft.Crosslight
{
    public enum ReachabilityStatus
    {
        NotReachable,
        ViaWiFi,
        ViaWWAN
    }
}

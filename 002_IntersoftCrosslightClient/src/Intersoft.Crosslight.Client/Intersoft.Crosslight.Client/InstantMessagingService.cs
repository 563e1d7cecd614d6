/*
 * Instant messaging services, numbered from Aim (0) through Other (5).
 */
namespace Intersoft.Crosslight
{
    public enum InstantMessagingService
    {
        Aim,
        Msn,
        Yahoo,
        Icq,
        Jabber,
        Other
    }
}

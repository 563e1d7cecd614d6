/*
 * Notification kinds: Local (0) and Remote (1).
 */
namespace Intersoft.Crosslight
{
    public enum NotificationType
    {
        Local,
        Remote
    }
}

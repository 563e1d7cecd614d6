/*
 * Reports application start, termination, pause, activation changes, received notifications and
 * device tokens, and completed or cancelled syncs as method calls.
 */
namespace Intersoft.Crosslight
{
    public interface IApplicationEventSource : IEventSource
    {
        void Started();

        void Terminated();

        void Paused();

        void Deactivated();

        void Activated();

        void Resumed();

        void NotificationReceived(Notification notification);

        void DeviceTokenReceived(DeviceToken deviceToken);

        void Synced(SyncContext context);

        void SyncCancelled(SyncContext context);
    }
}

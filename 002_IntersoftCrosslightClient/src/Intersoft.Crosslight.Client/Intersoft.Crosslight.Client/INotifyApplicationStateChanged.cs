/*
 * Receives application state transitions together with the service and the old and new states.
 */
namespace Intersoft.Crosslight
{
    public interface INotifyApplicationStateChanged
    {
        void OnStateChanged(IApplicationService service, ApplicationState oldState, ApplicationState newState);
    }
}

/*
 * A service that supplies the application context and receives calls from start to termination,
 * along with notifications, device tokens, sync and cancel-sync requests, user interaction, and
 * view-model navigation and disposal.
 */
namespace Intersoft.Crosslight
{
    public interface IApplicationService : IService
    {
        IApplicationContext GetContext();

        void OnStart(StartParameter parameter);

        void OnTerminate();

        void OnPause();

        void OnDeactivate();

        void OnActivate();

        void OnResume();

        void OnNotificationReceived(Notification notification);

        void OnDeviceTokenReceived(DeviceToken deviceToken);

        void OnSync(SyncContext context);

        void OnCancelSync(SyncContext context);

        void OnUserInteraction();

        void OnViewModelNavigated(IViewModel viewModel, NavigatedParameter parameter);

        void OnViewModelDisposed(IViewModel viewModel);
    }
}

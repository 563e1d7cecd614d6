namespace Intersoft.Crosslight.Services.PushNotification
{
    /// <summary>
    /// Registers the device for push notifications and hands the outcome to the application.
    /// </summary>
    public interface IPushNotificationProvider
    {
        void RegisterDevice();

        void OnRegistrationSuccess(DeviceToken deviceToken);

        void OnRegistrationError(string errorMessage);
    }
}

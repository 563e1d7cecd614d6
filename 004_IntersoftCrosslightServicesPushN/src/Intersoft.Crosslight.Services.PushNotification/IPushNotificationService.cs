using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight.Services.PushNotification
{
    /// <summary>
    /// Provides the push notification service of the application, whose container holds the platform's provider.
    /// </summary>
    public interface IPushNotificationService : IService
    {
        /// <summary>
        /// Gets the container in which the platform registers its <see cref="IPushNotificationProvider"/>.
        /// </summary>
        IDependencyContainer Container { get; }
    }
}

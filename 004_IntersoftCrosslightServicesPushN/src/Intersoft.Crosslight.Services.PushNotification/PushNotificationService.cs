using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight.Services.PushNotification
{
    /// <summary>
    /// The push notification service that an application registers; the platform adds its provider to the container.
    /// </summary>
    public class PushNotificationService : IPushNotificationService
    {
        private readonly IocContainer container = new IocContainer();

        /// <summary>
        /// Gets the container in which the platform registers its <see cref="IPushNotificationProvider"/>.
        /// </summary>
        public IDependencyContainer Container
        {
            get { return container; }
        }
    }
}

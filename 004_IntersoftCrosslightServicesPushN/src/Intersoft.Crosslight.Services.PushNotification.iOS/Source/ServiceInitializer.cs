using Intersoft.Crosslight.iOS;

namespace Intersoft.Crosslight.Services.PushNotification.iOS
{
    /// <summary>
    /// Provides the custom iOS platform specific logic to initialize the services.
    /// </summary>
    public class ServiceInitializer : Intersoft.Crosslight.IServiceInitializer
    {
        /// <summary>
        /// Initializes the services for the iOS platform.
        /// </summary>
        /// <param name="host">The application host which is requesting the service calls.</param>
        public virtual void InitializeServices(IApplicationHost host)
        {
            IPushNotificationService service = ServiceProvider.GetService<IPushNotificationService>();
            var activatorService = ServiceProvider.GetService<IActivatorService>();
            
            if (service != null)
            {
                if (!service.Container.CanResolve<IPushNotificationProvider>())
                    service.Container.Register<IPushNotificationProvider, PushNotificationProvider>();
            }

            if (activatorService != null)
                activatorService.Register<IPushNotificationDelegate, PushNotificationDelegate>();
        }
    }
}

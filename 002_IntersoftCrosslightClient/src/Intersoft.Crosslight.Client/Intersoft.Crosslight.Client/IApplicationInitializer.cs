/*
 * Startup hooks that take the host for services, components and the application, plus a factory
 * for the application service.
 */
namespace Intersoft.Crosslight
{
    public interface IApplicationInitializer
    {
        void InitializeServices(IApplicationHost appHost);

        void InitializeComponents(IApplicationHost appHost);

        void InitializeApplication(IApplicationHost appHost);

        IApplicationService GetApplicationService(IApplicationContext context);
    }
}

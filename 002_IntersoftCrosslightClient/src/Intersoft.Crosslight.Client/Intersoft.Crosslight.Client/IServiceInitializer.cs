/*
 * Initializes services, given the application host.
 */
namespace Intersoft.Crosslight
{
    public interface IServiceInitializer
    {
        void InitializeServices(IApplicationHost host);
    }
}

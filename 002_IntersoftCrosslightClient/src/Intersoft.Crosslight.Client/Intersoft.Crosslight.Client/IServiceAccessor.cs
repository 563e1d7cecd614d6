/*
 * Gets a service by type, with an overload that takes a newInstance flag.
 */
namespace Intersoft.Crosslight
{
    public interface IServiceAccessor
    {
        TService GetService<TService>() where TService : class, IService;

        TService GetService<TService>(bool newInstance) where TService : class, IService;
    }
}

/*
 * Supplies and invalidates cached instances for a given container registration.
 */
namespace Intersoft.Crosslight.Containers
{
    public interface ILifetimeManager
    {
        object GetInstance(IRegistration registration);

        void InvalidateInstanceCache(IRegistration registration);
    }
}

/*
 * Fluent container setup that sets a default lifetime manager and returns an IContainerFluent, so
 * calls can chain.
 */
namespace Intersoft.Crosslight.Containers
{
    public interface IContainerFluent
    {
        IContainerFluent UsesDefaultLifetimeManagerOf(ILifetimeManager lifetimeManager);
    }
}

/*
 * Joins the registration and resolution contracts into one container interface.
 */
namespace Intersoft.Crosslight.Containers
{
    public interface IDependencyContainer : IDependencyRegistrar, IDependencyResolver
    {
    }
}

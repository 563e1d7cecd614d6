/*
 * Resolves and registers presenters through the current global dependency container. The container
 * is read fresh on each access rather than stored.
 */
using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight.Services
{
    public class PresenterService : IPresenterService
    {
        public IDependencyContainer Container
        {
            get { return IocContainer.Current; }
        }

        public T GetPresenter<T>() where T : class, IPresenter
        {
            return Container.Resolve<T>();
        }

        public void Register<TType, TImpl>()
            where TType : class, IPresenter
            where TImpl : class, TType
        {
            // Each registration attaches a new ContainerLifetime manager, so registered presenters
            // follow that container-scoped lifetime.
            Container.Register<TType, TImpl>().WithLifetimeManager(new ContainerLifetime());
        }
    }
}

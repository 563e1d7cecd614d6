namespace Intersoft.Crosslight.Containers
{
    /// <summary>
    /// A lifetime manager that keeps one instance of a registration for the life of its container.
    /// </summary>
    public class ContainerLifetime : ILifetimeManager
    {
        private readonly object syncRoot = new object();

        public object GetInstance(IRegistration registration)
        {
            var reg = (IocContainer.Registration)registration;

            lock (syncRoot)
            {
                if (reg.Instance == null)
                    reg.Instance = registration.CreateInstance();

                return reg.Instance;
            }
        }

        public void InvalidateInstanceCache(IRegistration registration)
        {
            lock (syncRoot)
                ((IocContainer.Registration)registration).Instance = null;
        }
    }
}

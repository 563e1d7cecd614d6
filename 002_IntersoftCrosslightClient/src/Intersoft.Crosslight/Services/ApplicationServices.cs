using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Creates instances of the types registered with it, or of the requested type itself.
    /// </summary>
    public interface IActivatorService : IService
    {
        T CreateInstance<T>() where T : class;

        void Register<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface;
    }

    public interface IAccountStoreService : IService
    {
    }

    public class AccountStoreService : IAccountStoreService
    {
    }

    public enum HashAlgorithmKind
    {
        HMACSHA1,
        HMACSHA256,
        SHA1,
        SHA256
    }

    /// <summary>
    /// Marks an assembly whose first exported IServiceInitializer runs when the application starts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class AutoInitializeServicesAttribute : Attribute
    {
    }

    /// <summary>
    /// A view model shown inside another view model.
    /// </summary>
    public interface IChildViewModel
    {
        IViewModel ParentViewModel { get; set; }
    }
}

namespace Intersoft.Crosslight.Services
{
    using Intersoft.Crosslight.Containers;

    public class ActivatorService : IActivatorService
    {
        private readonly IocContainer container = new IocContainer();

        public T CreateInstance<T>() where T : class
        {
            return container.CanResolve<T>() ? container.Resolve<T>() : Activator.CreateInstance(typeof(T)) as T;
        }

        public void Register<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface
        {
            container.Register<TInterface, TImpl>();
        }
    }

    public interface ITypeResolverService : IService
    {
    }

    public class DefaultTypeResolverService : ITypeResolverService
    {
    }

    public interface IHashCryptographicService : IService
    {
        bool IsAlgorithmSupported(HashAlgorithmKind algorithmKind);

        string CreateSignature(HashAlgorithmKind algorithmKind, string input, byte[] key);
    }
}

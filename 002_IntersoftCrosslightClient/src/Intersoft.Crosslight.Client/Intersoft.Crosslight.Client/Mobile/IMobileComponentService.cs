/*
 * Combines the service and component contracts and adds an owner setter.
 */
namespace Intersoft.Crosslight.Mobile
{
    public interface IMobileComponentService : IService, IMobileComponent
    {
        void SetOwner(object owner);
    }
}

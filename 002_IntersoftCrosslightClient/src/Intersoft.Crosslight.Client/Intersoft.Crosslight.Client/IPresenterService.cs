/*
 * Registers presenter implementations against presenter types and returns presenters by type.
 */
namespace Intersoft.Crosslight
{
    public interface IPresenterService : IService
    {
        T GetPresenter<T>() where T : class, IPresenter;

        void Register<TType, TImpl>() where TType: class, IPresenter where TImpl: class, TType;
    }
}

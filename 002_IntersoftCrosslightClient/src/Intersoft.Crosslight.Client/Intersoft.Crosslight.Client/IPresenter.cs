/*
 * Base presenter that sets an owner object and shows a message.
 */
namespace Intersoft.Crosslight
{
    public interface IPresenter
    {
        void SetOwner(object owner);

        void Show(string message);
    }
}

/*
 * Toast overloads that layer a title, image, duration, gravity or settings onto a message.
 */
namespace Intersoft.Crosslight
{
    public interface IToastPresenter : IPresenter
    {
        void Show(string message, double duration);

        void Show(string message, string title);

        void Show(string message, string title, string image);

        /// <summary>
        /// Show(m, t, 2) binds here, because an int converts to double but not to string.
        /// </summary>
        void Show(string message, string title, double duration);

        void Show(string message, string title, string image, double duration);

        void Show(string message, string title, string image, double duration, ToastGravity gravity);

        void Show(string message, string title, string image, ToastSettings settings);
    }
}

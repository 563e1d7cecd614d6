/*
 * Starts a message to a given phone number string.
 */
namespace Intersoft.Crosslight.Mobile
{
    public interface IMessagingService : IMobileComponentService
    {
        void SendMessage(string phoneNumber);
    }
}

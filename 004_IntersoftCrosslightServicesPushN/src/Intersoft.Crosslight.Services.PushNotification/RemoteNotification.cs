using System.Collections.Generic;

namespace Intersoft.Crosslight.Services.PushNotification
{
    /// <summary>
    /// A notification pushed to the device by a remote server.
    /// </summary>
    public class RemoteNotification : Notification
    {
        public RemoteNotification(string title, string message, Dictionary<string, object> data)
        {
            Type = NotificationType.Remote;
            Title = title;
            Message = message;
            UserInfo = data;
        }
    }
}

namespace Intersoft.Crosslight
{
    /// <summary>
    /// The token that identifies a device to a push notification provider.
    /// </summary>
    public class DeviceToken
    {
        public OSKind OperatingSystem { get; set; }

        public string Token { get; set; }
    }
}

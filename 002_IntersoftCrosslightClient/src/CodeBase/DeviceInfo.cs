namespace Intersoft.Crosslight
{
    /// <summary>
    /// Describes the device on which the application is running.
    /// </summary>
    public class DeviceInfo
    {
        public DeviceKind Kind { get; set; }

        public string Model { get; set; }

        public string Manufacturer { get; set; }
    }
}

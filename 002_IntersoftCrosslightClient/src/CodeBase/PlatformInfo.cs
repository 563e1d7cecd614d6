namespace Intersoft.Crosslight
{
    /// <summary>
    /// Describes the operating system on which the application is running.
    /// </summary>
    public class PlatformInfo
    {
        public PlatformInfo(OSKind operatingSystem)
        {
            this.OperatingSystem = operatingSystem;
        }

        public OSKind OperatingSystem { get; private set; }

        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }
    }
}

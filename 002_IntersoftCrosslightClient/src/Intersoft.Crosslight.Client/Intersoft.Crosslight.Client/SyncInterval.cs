namespace Intersoft.Crosslight
{
    /// <summary>
    /// The sync interval constants to setup the enablement of the sync service.
    /// </summary>
    public static class SyncInterval
    {
        public const long Quarterly = 15;

        public const long HalfHourly = 30;

        public const long Hourly = 60;

        public const long HalfDaily = 720;

        public const long Daily = 1440;
    }
}

/*
 * Stores the licence validation result, which stays null until something sets it.
 */
namespace Intersoft.Crosslight
{
    class LicensingService : ILicensingService
    {
        public bool? Value2 { get; set; }
    }
}

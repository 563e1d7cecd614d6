namespace Intersoft.Crosslight
{
    interface ILicensingService
    {
        /// <summary>
        /// Gets or sets the validation result: null when not validated yet.
        /// </summary>
        bool? Value2 { get; set; }
    }
}

using System;

namespace Intersoft.Crosslight
{
    /// <summary>
    /// Carries the licence text of the application assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class IntersoftLicenseAttribute : Attribute
    {
        public IntersoftLicenseAttribute(string licenseData)
        {
            this.LicenseData = licenseData;
        }

        public string LicenseData { get; private set; }
    }
}

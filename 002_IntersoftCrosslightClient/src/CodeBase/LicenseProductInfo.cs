/*
 * Supplies a fixed product name and commercial version, plus a validation-chain step that fails a
 * licence unless its Product and Version entries equal the given values.
 */
using System;
using System.Linq;
using Licensing;

namespace Intersoft.Crosslight
{
    class LicenseProductInfo
    {
        public string SimpleProductName
        {
            get { return "Crosslight"; }
        }

        public string CommercialVersion
        {
            get { return "5"; }
        }
    }

    static class LicenseValidationExtensions
    {
        /// <summary>
        /// Checks that the licence is issued for the specified product and version.
        /// </summary>
        internal static IValidationChain LicensedProduct(this IStartValidationChain chain, string productName, string version)
        {
            // Both entries must match, and the failure message names the product and version that
            // were expected.
            return chain.AssertThat(license => license.Get("Product") == productName && license.Get("Version") == version,
                new ValidationFailure("Invalid product", "The licence is not issued for " + productName + " " + version + "."));
        }
    }
}

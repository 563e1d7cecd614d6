/*
 * Checks the licence embedded in the hosting application's assembly and runs a callback when the
 * licence is missing or invalid. A static constructor sets up a private container holding the
 * licensing service, and ValidateLicense resolves that service to read or store the outcome in its
 * Value2 field. When Value2 already holds an outcome, loading and checking are skipped.
 */
using System;
using System.Linq;
using System.Reflection;

using Intersoft.Crosslight.Containers;

namespace Intersoft.Crosslight
{
    public static class ApplicationLicensing
    {
        /// <summary>
        /// Private container that exists only to register and resolve the licensing service below.
        /// </summary>
        static IDependencyContainer container = null;
        static LicenseProductInfo productInfo = null;

        static ApplicationLicensing()
        {
            container = new IocContainer();
            container.Register<ILicensingService, LicensingService>().WithLifetimeManager(new ContainerLifetime());
            productInfo = new LicenseProductInfo();
        }

        internal static void ValidateLicense(IApplicationHost application, Action callBack)
        {
            // The service is resolved before the argument checks, so the container is touched even
            // when the call then throws.
            var licensingService = container.Resolve<ILicensingService>();

            if (application == null)
                throw new InvalidOperationException("License validation failed due to invalid operation.");

            if (callBack == null)
                throw new InvalidOperationException("License validation failed due to invalid operation.");

            // A null Value2 means no outcome has been stored yet, so the attribute is read and
            // checked.
            if (licensingService.Value2 == null)
            {
                var attributes = application.GetType().Assembly.GetCustomAttributes(typeof(IntersoftLicenseAttribute), false);
                if (attributes.Length > 0)
                {
                    License license = null;
                    try
                    {
                        // The attribute was found by its type, so OfType yields at least one
                        // element and FirstOrDefault is not null here.
                        license = License.Load(attributes.OfType<IntersoftLicenseAttribute>().FirstOrDefault().LicenseData);

                        // The product name and commercial version come from productInfo, and the
                        // signature is checked against the LicensePublicKey constant.
                        var failures = license.Validate().LicensedProduct(productInfo.SimpleProductName, productInfo.CommercialVersion)
                               .And().Signature(LicensePublicKey)
                               .AssertValidLicense();

                        // Valid only when a failure list comes back and it is empty; a null list
                        // counts as invalid.
                        licensingService.Value2 = failures != null && failures.Count() == 0;
                    }
                    catch
                    {
                        // Any exception while loading or validating, such as malformed licence
                        // data, is stored as an invalid licence rather than passed on.
                        licensingService.Value2 = false;
                    }
                }
                else
                    licensingService.Value2 = false;
            }

            // The callback runs only on an invalid outcome; a valid licence returns silently.
            if (!licensingService.Value2.Value)
                callBack();
        }

        /// <summary>
        /// Public key used to verify the license signature.
        /// </summary>
        const string LicensePublicKey = 
"MIIBKjCB4wYHKoZIzj0CATCB1wIBATAsBgcqhkjOPQEBAiEA/////wAAAAEAAAAAAAAAAAAAAAD///////////////8wWwQg/////wAAAAEAAAAAAAAAAAAAAAD///////////////wEIFrGNdiqOpPns+u9VXaYhrxlHQawzFOw9jvOPD4n0mBLAxUAxJ02CIbnBJNqZnjhE50mt4GffpAEIQNrF9Hy4SxCR/i85uVjpEDydwN9gS3rM6D0oTlF2JjClgIhAP////8AAAAA//////////+85vqtpxeehPO5ysL8" +
"YyVRAgEBA0IABNVLQ1xKY80BFMgGXec++Vw7n8vvNrq32PaHuBiYMm0PEj2JoB7qSSWhfgcjxNVJsxqJ6gDQVWgl0r7LH4dr0KU=";
    }
}

/*
 * Looks up the current licence status for the product with the licensing client.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.SQLAutomationLicense.Client;

namespace ZalriLio.DLMAutomation.Shared.Licensing
{
    [ExcludeFromCodeCoverage]
    internal sealed class AutomationLicensingClientFacade : IAutomationLicensingClientFacade
    {
        public LicenseStateInformation GetLicenceStateInformation()
        {
            // A new product description and facade are built on every call, so nothing is cached
            // between calls. The arguments are passed as they stand.
            var licensableProduct = new LicensableProduct(58, "DLM Automation", 2, false, "Blob300");
            var licensingFacade = new LicensingFacade(licensableProduct);
            return licensingFacade.GetLicenseStatus();
        }
    }
}

// Stand-in for the licensing client's LicensingFacade (ZalriLio.SQLAutomationLicense.Client). The
// real one asks the vendor's licence store and server; no such server can be had here, so this
// one always answers Unlicensed, with no serial number, whatever the product.

using System;

namespace ZalriLio.SQLAutomationLicense.Client
{
    public sealed class LicensingFacade
    {
        public LicensingFacade(LicensableProduct product)
        {
            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }
        }

        public LicenseStateInformation GetLicenseStatus()
        {
            return new LicenseStateInformation(LicenseState.Unlicensed, null);
        }
    }
}

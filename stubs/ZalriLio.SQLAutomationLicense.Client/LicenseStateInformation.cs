// Stand-in for the licensing client's LicenseStateInformation (ZalriLio.SQLAutomationLicense.Client):
// a licence state and the serial number it comes from, if any.

namespace ZalriLio.SQLAutomationLicense.Client
{
    public sealed class LicenseStateInformation
    {
        public LicenseStateInformation(LicenseState licenseState, string serialNumber)
        {
            LicenseState = licenseState;
            SerialNumber = serialNumber;
        }

        public LicenseState LicenseState { get; }

        public string SerialNumber { get; }
    }
}

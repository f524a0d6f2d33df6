// Stand-in for the licensing client's LicenseState (ZalriLio.SQLAutomationLicense.Client).

namespace ZalriLio.SQLAutomationLicense.Client
{
    public enum LicenseState
    {
        Unlicensed,
        Active,
        Expired,
        Invalid,
        TimedLicenseOrTrial
    }
}

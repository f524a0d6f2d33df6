// Stand-in for the usage-reporting client's LegacyLicenseState (ZalriLio.Usage.Client.Licensing):
// the licence states that a usage session reports.

namespace ZalriLio.Usage.Client.Licensing
{
    public enum LegacyLicenseState
    {
        Unlicensed,
        Active,
        Expired,
        Invalid,
        TimedLicenceOrTrial
    }
}

/*
 * Narrow contract exposing the licensing client's license state lookup as one call.
 */
using ZalriLio.SQLAutomationLicense.Client;

namespace ZalriLio.DLMAutomation.Shared.Licensing
{
    public interface IAutomationLicensingClientFacade
    {
        LicenseStateInformation GetLicenceStateInformation();
    }
}

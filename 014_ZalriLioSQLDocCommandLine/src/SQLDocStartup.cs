/*
 * Runs SQL Doc from the command line. Main hands the arguments to the base Startup and returns
 * whatever ExitCode.Value holds afterwards. DoLicensing parses the switches first. It then asks
 * the licensing facade for this product's status at the assembly's major version and returns the
 * parameters only for an active or timed/trial licence; otherwise it returns null.
 */
using System;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.SQLAutomationLicense.Client;
using ZalriLio.Usage.Client.Licensing;

namespace ZalriLio.SQLDoc.CommandLine
{
    /// <summary>
    /// SQL Doc's command-line program: parses the switches, checks the licence, and runs the
    /// documentation only while the licence is in force.
    /// </summary>
    public sealed class SQLDocStartup : Startup
    {
        private const string UsageProductId = "SQLDoc";
        private const string HostingAppName = "SQLDoc.exe";
        private const string ProductName = "SQL Doc";

        public static int Main(string[] args)
        {
            new SQLDocStartup().Start(args, UsageProductId, HostingAppName);
            return (int)ExitCode.Value;
        }

        protected override Parameters DoLicensing(string[] args)
        {
            // Null after /help: the run ends quietly.
            Parameters parameters = ParseParameters(args);
            if (parameters == null)
            {
                return null;
            }

            // Only the major part of the version is passed on: for example, 5.3.1 is checked as
            // version 5.
            Version version = typeof(SQLDocStartup).Assembly.GetName().Version;
            LicenseStateInformation licence = new LicensingFacade(new LicensableProduct(0, ProductName, version.Major, false, null)).GetLicenseStatus();
            // The state is converted to the legacy enum by its numeric value, so the two enums
            // must keep matching numbers.
            ReportLicenceInfo(licence.SerialNumber, (LegacyLicenseState)(int)licence.LicenseState);
            if (licence.LicenseState == LicenseState.Active || licence.LicenseState == LicenseState.TimedLicenseOrTrial)
            {
                return parameters;
            }

            // Every other state ends here, with a message on standard error and the
            // invalid-licence exit code.
            Console.Error.WriteLine("{0} is not licensed (licence state: {1}). Activate a serial number for {0}, and try again.", ProductName, licence.LicenseState);
            ExitCode.Value = ExitCodes.ZalriLio_InvalidLicence;
            return null;
        }
    }
}

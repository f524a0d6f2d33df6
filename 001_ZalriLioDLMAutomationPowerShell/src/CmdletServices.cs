/*
 * Bundles the logging, error reporting, session, time, file, environment and usage-reporting
 * services that a cmdlet implementation depends on into one readonly holder.
 * DlmAutomationCommandImpl can then take a single constructor argument instead of eight. Each
 * field is set only in the constructor. Nothing here checks for null, so a missing service only
 * fails later, where it is used.
 */
using System.Management.Automation.Host;
using ZalriLio.DLMAutomation.PowerShell.Logging;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Errors.Reporting;
using ZalriLio.DLMAutomation.Shared.FUR;
using ZalriLio.DLMAutomation.Shared.Session;
using ZalriLio.Shared.OSAbstractions.Environment;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.PowerShell
{
    public class CmdletServices
    {
        public readonly ICmdletLog Log;

        public readonly IErrorReporter ErrorReporter;

        public readonly ISessionStore SessionStore;

		public readonly IClock Clock;

        public readonly IFileSystem FileSystem;
        public readonly IFeatureUsageReporter FeatureUsageReporter;
        public readonly IEnvironment Environment;
	    public readonly IMachineInformationGetter MachineInformationGetter;

	    /// <summary>
	    /// Arguments are stored exactly as given. The parameter order differs from the field order
	    /// (machineInformationGetter comes before environment), so positional callers must follow
	    /// this signature.
	    /// </summary>
	    public CmdletServices(
            ICmdletLog log,
            IErrorReporter errorReporter,
            ISessionStore sessionStore,
            IClock clock,
            IFileSystem fileSystem,
            IFeatureUsageReporter featureUsageReporter,
            IMachineInformationGetter machineInformationGetter,
            IEnvironment environment)
        {
            Log = log;
            ErrorReporter = errorReporter;
            SessionStore = sessionStore;
            Clock = clock;
            FileSystem = fileSystem;
            FeatureUsageReporter = featureUsageReporter;
            Environment = environment;
            MachineInformationGetter = machineInformationGetter;
        }
    }
}

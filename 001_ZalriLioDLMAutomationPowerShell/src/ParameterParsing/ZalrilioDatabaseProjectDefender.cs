/*
 * Stops a cmdlet with a terminating error when it is handed one of three unsupported project or
 * artifact types, after reporting the attempt as feature usage.
 */
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.FUR;

namespace ZalriLio.DLMAutomation.PowerShell.ParameterParsing
{
    /// <summary>
    /// Rejects project and artifact objects of the Zalrilio database kind, which these cmdlets do
    /// not support, before any work starts.
    /// </summary>
    public class ZalrilioDatabaseProjectDefender
    {
        private readonly IFeatureUsageReporter _featureUsageReporter;

        public ZalrilioDatabaseProjectDefender(IFeatureUsageReporter featureUsageReporter)
        {
            _featureUsageReporter = featureUsageReporter;
        }

        public void CheckIsValid(object o)
        {
            var psObject = o as System.Management.Automation.PSObject;
            // Pipeline values may arrive wrapped in a PSObject, so the wrapped object is the one
            // tested.
            var testItem = psObject == null ? o : psObject.BaseObject;

            // Exact type comparison, so subclasses of these three types pass the check.
            if (testItem.GetType() == typeof (ZalrilioDatabaseProject)
                || testItem.GetType() == typeof (ZalrilioDatabaseBuildArtifact)
                || testItem.GetType() == typeof (ZalrilioDatabaseReleaseArtifact))
            {
                _featureUsageReporter.ReportFeatureUsage("zalrilio-database-project-not-supported", null);
                // The error carries the object as received, still wrapped if it came in as a
                // PSObject.
                throw TerminatingException.New(PowershellErrors.CmdletDoesNotSupportZalrilioDatabaseProject, null, o);
            }
        }
    }
}

/*
 * Implements the Import-DlmDatabaseRelease cmdlet. Path is not pipeline-bound, so the work happens
 * in Begin, which runs once before any pipeline input. Begin resolves Path through PSPath against
 * the session state, imports the release artifact from the resolved location, and writes that
 * single release to the pipeline. Logging records the raw Path value.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare.Import;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.PowerShell.Validation;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Import, "DlmDatabaseRelease")]
    [OutputType(typeof(IReleaseArtifact))]
    public class ImportDlmDatabaseReleaseCommand : DlmAutomationCommandBase<ImportDlmDatabaseReleaseCommand, ImportDlmDatabaseReleaseCommandImpl>
    {
        [Parameter(Mandatory = true, Position = 0)]
        [ValidateNotNullOrEmpty]
        [ValidatePath]
        public string Path { get; set; }
    }

    public class ImportDlmDatabaseReleaseCommandImpl : DlmAutomationCommandImpl<ImportDlmDatabaseReleaseCommand>
    {
        private readonly IReleaseArtifactImporter _releaseArtifactImporter;
        private readonly ISessionState _sessionState;

        public ImportDlmDatabaseReleaseCommandImpl(IReleaseArtifactImporter releaseArtifactImporter, ISessionState sessionState, 
            ImportDlmDatabaseReleaseCommand cmdlet, CmdletServices services)
            : base(cmdlet, services)
        {
            _releaseArtifactImporter = releaseArtifactImporter; 
            _sessionState = sessionState;
        }

        /// <summary>
        /// Begin rather than Process, so exactly one release is imported per invocation, whatever
        /// is piped in.
        /// </summary>
        protected override void Begin()
        {
            string resolvedDatabaseReleasePath = PSPath.ParseAndValidateParameterValue(Cmdlet.Path, _sessionState).Value;
            // The parameter name "Path" is passed to the importer together with the resolved
            // location.
            var release = _releaseArtifactImporter.Import(resolvedDatabaseReleasePath, "Path");
            Cmdlet.WriteObject(release);
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                {"Path", Cmdlet.Path},
            };
        }
    }
}

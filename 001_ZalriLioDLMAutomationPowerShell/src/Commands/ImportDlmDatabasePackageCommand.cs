/*
 * Implements the Import-DlmDatabasePackage cmdlet. Path is pipeline-bound, so Process runs once
 * per incoming path. Each time, it resolves the path through PSPath against the session state,
 * asks the build artifact importer to load the package, and writes the resulting artifact to the
 * pipeline. Piping three paths therefore yields three artifacts. For logging, only the raw Path
 * value is reported.
 */
namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    using System.Collections.Generic;
    using System.Management.Automation;
    using Compare.BuildArtifacts;
    using Compare.Domain.BuildArtifacts;
    using PowershellAbstractions;
    using Shared;
    using Validation;

    [Cmdlet(VerbsData.Import, "DlmDatabasePackage")]
    [OutputType(typeof(IBuildArtifact))]
    public class ImportDlmDatabasePackageCommand : DlmAutomationCommandBase<ImportDlmDatabasePackageCommand, ImportDlmDatabasePackageCommandImpl>
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipeline = true )]
        [ValidateNotNullOrEmpty]
        [ValidatePath]
        public string Path { get; set; }
    }

    public class ImportDlmDatabasePackageCommandImpl : DlmAutomationCommandImpl<ImportDlmDatabasePackageCommand>
    {
        private readonly ISessionState _sessionState;
        private readonly IBuildArtifactImporter _buildArtifactImporter;

        public ImportDlmDatabasePackageCommandImpl(ImportDlmDatabasePackageCommand cmdlet, CmdletServices services, 
            ISessionState sessionState, IBuildArtifactImporter buildArtifactImporter): base(cmdlet, services)
        {
            // Both dependencies are checked up front, so a missing importer or session state fails
            // at construction rather than on the first record.
            Guard.ArgumentNotNull(sessionState, "sessionState");
            Guard.ArgumentNotNull(buildArtifactImporter, "buildArtifactImporter");
            _sessionState = sessionState;
            _buildArtifactImporter = buildArtifactImporter;
        }
        
        protected override void Process()
        {
            // PSPath performs path and wildcard resolution together, and Value is the single
            // resolved path handed to the importer.
            string resolvedDatabasePackagePath = PSPath.ParseAndValidateParameterValue(Cmdlet.Path, _sessionState).Value;
            var buildArtifact = _buildArtifactImporter.Import(resolvedDatabasePackagePath);
            // Writes the artifact immediately, so downstream commands receive each package as soon
            // as it is imported.
            Cmdlet.WriteObject(buildArtifact);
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

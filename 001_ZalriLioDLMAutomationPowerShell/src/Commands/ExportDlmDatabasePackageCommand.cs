/*
 * Defines the Export-DlmDatabasePackage cmdlet, which writes a build artifact taken from the
 * pipeline to a file. The cmdlet class only declares the parameters. The Impl class named in the
 * base type's generic arguments does the work, using the session state and exporter passed to its
 * constructor. Process resolves Path through the session state, then hands the artifact, Force,
 * the format and a stop check to the exporter, and logs the file path it returns. Two more
 * overrides build parameter dictionaries for logging and for a property report.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions;
using ZalriLio.DLMAutomation.PowerShell.Validation;
using ZalriLio.DLMAutomation.Compare.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    [Cmdlet(VerbsData.Export, "DlmDatabasePackage")]
    [OutputType(typeof(void))]
    public class ExportDlmDatabasePackageCommand : DlmAutomationCommandBase<ExportDlmDatabasePackageCommand, ExportDlmDatabasePackageCommandImpl>
    {
        /// <summary>
        /// Accepts the artifact from the pipeline or as the first positional argument.
        /// ValidateNotNull rejects null at binding, before Process runs.
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNull]
        public IBuildArtifact InputObject { get; set; }

        /// <summary>
        /// Declared as object. ValidatePath checks it at binding, and Process converts it to a path
        /// string through the session state.
        /// </summary>
        [Parameter(Mandatory = true)]
        [ValidatePath()]
        public object Path { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }

        [Parameter]
        public BuildArtifactOutputFormat OutputFormat { get; set; }
    }

    public class ExportDlmDatabasePackageCommandImpl : DlmAutomationCommandImpl<ExportDlmDatabasePackageCommand>
    {
        private readonly ISessionState _sessionState;
        private readonly IBuildArtifactExporter _buildArtifactExporter;

        public ExportDlmDatabasePackageCommandImpl(
            ExportDlmDatabasePackageCommand cmdlet,
            CmdletServices services,
            ISessionState sessionState,
            IBuildArtifactExporter buildArtifactExporter)
            : base(cmdlet, services)
        {
            Guard.ArgumentNotNull(buildArtifactExporter, nameof(buildArtifactExporter));
            Guard.ArgumentNotNull(sessionState, nameof(sessionState));

            _sessionState = sessionState;
            _buildArtifactExporter = buildArtifactExporter;
        }

        protected override void Process()
        {
            var path = PSPath.ParseAndValidateParameterValue(Cmdlet.Path, _sessionState).Value;
            // CheckStopping is passed as a delegate for the exporter to call while it runs. The
            // exporter returns the final file path, which is what gets logged.
            var outputFilePath = _buildArtifactExporter.Export(path, Cmdlet.InputObject, Cmdlet.Force, Cmdlet.OutputFormat, CheckStopping);
            Log.Info($"Database package exported to file '{outputFilePath}'.");
        }
        
        /// <summary>
        /// The artifact is logged as a fixed label, or null when absent, so its contents never
        /// reach the log. The other three parameters are logged as given.
        /// </summary>
        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                ["InputObject"] = Cmdlet.InputObject != null ? "Database Package" : null,
                ["Path"] = Cmdlet.Path,
                ["Force"] = Cmdlet.Force,
                ["OutputFormat"] = Cmdlet.OutputFormat
            };
        }
        
        /// <summary>
        /// Reports only Force as a plain bool and the chosen format. Path and the artifact are left
        /// out.
        /// </summary>
        protected override IDictionary<string, object> GetFURProperties()
        {
            return new Dictionary<string, object>
            {
                ["Force"] = Cmdlet.Force.IsPresent,
                ["OutputFormat"] = Cmdlet.OutputFormat
            };
        }
    }
}

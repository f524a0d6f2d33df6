/*
 * Implements the Export-DlmDatabaseRelease cmdlet. The cmdlet class only carries the bound
 * parameters, and the Impl class does the work. For each pipeline record, Process resolves Path
 * through the session state. It bundles that path with Format, Force and CheckStopping into export
 * parameters and hands the release artifact to the exporter. Only one release may be exported per
 * invocation, so a second piped record raises a terminating error.
 */
namespace ZalriLio.DLMAutomation.PowerShell.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using Compare.Domain.ReleaseArtifacts;
    using Compare.Import;
    using PowershellAbstractions;
    using Shared.Errors;
    using Errors;
    using Validation;

    [Cmdlet(VerbsData.Export, "DlmDatabaseRelease")]
    [OutputType(typeof(void))]
    public class ExportDlmDatabaseReleaseCommand : DlmAutomationCommandBase<ExportDlmDatabaseReleaseCommand, ExportDatabaseReleaseCommandImpl>
    {
        [Parameter(Mandatory = true, ValueFromPipeline = true, Position = 0)]
        [ValidateNotNull]
        public IReleaseArtifact InputObject { get; set; }

        [Parameter(Mandatory = true)]
        //  Path is "System.Object" to avoid Powershell's built in path resolution (we perform both path and wildcard resolution together in the ParsedPSPath)
        [ValidatePath]
        public object Path { get; set; }

        [Parameter]
        public OutputFormat Format { get; set; }

        [Parameter]
        public SwitchParameter Force { get; set; }
    }

    public class ExportDatabaseReleaseCommandImpl : DlmAutomationCommandImpl<ExportDlmDatabaseReleaseCommand>
    {
        private readonly IReleaseArtifactExporter _releaseArtifactExporter;
        private readonly ISessionState _sessionState;
        /// <summary>
        /// Per-invocation guard; once true, any further pipeline record is rejected instead of
        /// being exported over the same target.
        /// </summary>
        private bool _hasFirstReleaseBeenExported = false;

        public ExportDatabaseReleaseCommandImpl(ISessionState sessionState, ExportDlmDatabaseReleaseCommand cmdlet, CmdletServices services,
            IReleaseArtifactExporter releaseArtifactExporter) : base(cmdlet, services)
        {
            _sessionState = sessionState;
            _releaseArtifactExporter = releaseArtifactExporter;
        }

        protected override void Process()
        {
            if (_hasFirstReleaseBeenExported)
            {
                // Aborts the whole pipeline rather than writing a non-terminating error. Piping
                // two releases therefore exports the first and fails on the second.
                throw TerminatingException.New(PowershellErrors.ExportOfMultipleDatabaseReleasesNotSupported, null, Cmdlet.InputObject);
            }
            // Set before the export runs, so a first export that throws still counts as the one
            // allowed release.
            _hasFirstReleaseBeenExported = true;

            var parameters = new ExportReleaseArtifactParameters(
                PSPath.ParseAndValidateParameterValue(Cmdlet.Path, _sessionState).Value, Cmdlet.Format, Cmdlet.Force, CheckStopping
                );
            _releaseArtifactExporter.Export(Cmdlet.InputObject, parameters);
        }

        protected override IDictionary<string, object> GetFURProperties()
        {
            return new Dictionary<string, object>
            {
                {"export_format", Cmdlet.Format.ToString("g")}
            };
        }

        protected internal override IDictionary<string, object> GetAllParametersWithValuesForLogging()
        {
            return new Dictionary<string, object>
            {
                {"InputObject", Cmdlet.InputObject != null ? "Database Release" : null},
                {"Path", Cmdlet.Path},
                {"Format", Cmdlet.Format},
                {"Force", Cmdlet.Force},
            };
        }
    }
}

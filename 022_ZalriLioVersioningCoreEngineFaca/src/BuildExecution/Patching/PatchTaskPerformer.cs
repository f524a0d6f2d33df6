/*
 * Produces a patch script for the project's target database and, unless skipped, a deploy preview
 * and a drift report, all in the request's output directory. Execute parses the report style and
 * creates one connection strategy from the project's target properties. That strategy is shared by
 * patch generation and drift analysis. The deploy preview receives the path of the patch script,
 * so it runs after that script is written. GeneratePatchScript gathers the unapplied migrations
 * and assembles them with the pre and post scripts. It then picks a generation mode from the
 * deploy type and streams the script through the writer.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.Reports;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;

namespace ZalriLio.Versioning.Core.BuildExecution.Patching
{
    /// <summary>
    /// Writes the patch script for the project's target, then the deploy preview and the drift
    /// analysis unless the request skips them. A failure is logged and ends in an unsuccessful
    /// result.
    /// </summary>
    internal sealed class PatchTaskPerformer : ITaskPerformer<PatchTaskRequest, PatchTaskResult>
    {
        private readonly IDatabaseConnectionStrategyFactory _databaseConnectionStrategyFactory;
        private readonly IMigrationLogCreationStateRetriever _migrationLogCreationStateRetriever;
        private readonly IUnappliedMigrationProvider _unappliedMigrationProvider;
        private readonly IScriptGenerationInfoFactory _scriptGenerationInfoFactory;
        private readonly IPatchScriptGenerator _patchScriptGenerator;
        private readonly IPatchScriptStreamWriterFactory _patchScriptStreamWriterFactory;
        private readonly IGeneratePatchScriptLogMessageWriter _logMessageWriter;
        private readonly DeployPreviewReportGenerator _deployPreviewReportGenerator;
        private readonly IDriftAnalysisReportGenerator _driftAnalysisReportGenerator;
        private readonly IBuildOutput _buildOutput;

        public PatchTaskPerformer(
            IDatabaseConnectionStrategyFactory databaseConnectionStrategyFactory,
            IMigrationLogCreationStateRetriever migrationLogCreationStateRetriever,
            IUnappliedMigrationProvider unappliedMigrationProvider,
            IScriptGenerationInfoFactory scriptGenerationInfoFactory,
            IPatchScriptGenerator patchScriptGenerator,
            IPatchScriptStreamWriterFactory patchScriptStreamWriterFactory,
            IGeneratePatchScriptLogMessageWriter logMessageWriter,
            DeployPreviewReportGenerator deployPreviewReportGenerator,
            IDriftAnalysisReportGenerator driftAnalysisReportGenerator,
            IBuildOutput buildOutput)
        {
            _databaseConnectionStrategyFactory = databaseConnectionStrategyFactory;
            _migrationLogCreationStateRetriever = migrationLogCreationStateRetriever;
            _unappliedMigrationProvider = unappliedMigrationProvider;
            _scriptGenerationInfoFactory = scriptGenerationInfoFactory;
            _patchScriptGenerator = patchScriptGenerator;
            _patchScriptStreamWriterFactory = patchScriptStreamWriterFactory;
            _logMessageWriter = logMessageWriter;
            _deployPreviewReportGenerator = deployPreviewReportGenerator;
            _driftAnalysisReportGenerator = driftAnalysisReportGenerator;
            _buildOutput = buildOutput;
        }

        public PatchTaskResult Execute(PatchTaskRequest request, CancellationToken cancellationToken)
        {
            try
            {
                var databaseProject = request.DatabaseProject;
                // Parsing ignores case. An unknown or null style name throws here, before the
                // output directory is created, and ends in a failed result.
                var reportStyle = (ReportStyle)Enum.Parse(typeof(ReportStyle), request.ReportStyle, true);
                Directory.CreateDirectory(request.OutputDirectory);
                // Created once and reused for the migration-log check, the generation info and the
                // drift analysis.
                var connectionStrategy = _databaseConnectionStrategyFactory.Create(databaseProject.SandboxDatabaseProperties);

                var patchScriptPath = Path.Combine(request.OutputDirectory, request.PatchScriptName);
                GeneratePatchScript(databaseProject, connectionStrategy, patchScriptPath);
                // Cancellation is only observed between stages, so a stage already running
                // completes. The OperationCanceledException is then caught below like any other
                // failure.
                cancellationToken.ThrowIfCancellationRequested();

                if (!request.SkipDeployPreview)
                {
                    // Gets the path of the patch script written above, which exists only once
                    // GeneratePatchScript has returned.
                    _deployPreviewReportGenerator.GenerateDeployPreview(databaseProject, request.SnapshotPackagePath, null,
                        new FileInfo(Path.Combine(request.OutputDirectory, request.DeployPreviewReportFileName)),
                        new FileInfo(Path.Combine(request.OutputDirectory, request.DeployPreviewSummaryFileName)),
                        patchScriptPath, reportStyle);
                    cancellationToken.ThrowIfCancellationRequested();
                }

                if (!request.SkipDriftAnalysis)
                {
                    // Given the path for the drift sync script file, this returns the report text,
                    // which is written to its own file below.
                    var driftReport = _driftAnalysisReportGenerator.PerformDriftAnalysis(databaseProject, connectionStrategy,
                        new FileInfo(Path.Combine(request.OutputDirectory, request.DriftSyncScriptFileName)), reportStyle, false);
                    // An empty report means there was nothing to analyse or no drift.
                    if (!string.IsNullOrEmpty(driftReport))
                    {
                        File.WriteAllText(Path.Combine(request.OutputDirectory, request.DriftReportFileName), driftReport);
                    }
                }

                return new PatchTaskResult { Succeeded = true };
            }
            catch (Exception e)
            {
                // The null-conditional access keeps reporting from throwing again when the request
                // has no project or settings; the path passed is then null.
                _buildOutput.UnexpectedException(e.Message, e, request.DatabaseProject?.Settings?.MSBuildProjectFullPath);
                return new PatchTaskResult { Succeeded = false };
            }
        }

        private void GeneratePatchScript(IDatabaseProject databaseProject, IDatabaseConnectionStrategy connectionStrategy, string patchScriptPath)
        {
            var target = databaseProject.SandboxDatabaseProperties;
            var migrationLogCreationState = _migrationLogCreationStateRetriever.GetMigrationLogCreationState(connectionStrategy, databaseProject.Settings);
            // ToList runs the query once, because the list is filtered twice below by migration
            // type. deployType comes back through the out parameter.
            var unappliedMigrations = _unappliedMigrationProvider.GetUnappliedMigrations(
                databaseProject.Scripts, target, databaseProject.Settings, null, migrationLogCreationState, out var deployType).ToList();
            var projectRoot = databaseProject.ProjectRootFolder.FullName;

            // DeployOnceMigration entries become migrations and DeployChangesMigration entries
            // become programmable objects; any other kind is left out of both. Pre and post
            // scripts and both version markers come from the project unchanged.
            var scripts = Scripts.CreateBuilder()
                .SetPreScripts(databaseProject.Scripts.PreScripts)
                .SetPostScripts(databaseProject.Scripts.PostScripts)
                .SetMigrations(unappliedMigrations.OfType<DeployOnceMigration>())
                .SetProgrammableObjects(unappliedMigrations.OfType<DeployChangesMigration>())
                .SetBaselineVersion(databaseProject.Scripts.BaselineVersion)
                .SetLastMigrationVersion(databaseProject.Scripts.LastMigrationVersion)
                .Build();

            // Only BaselineExistingDatabase switches to the generation info with a baseline; every
            // other deploy type uses the plain patch generation info.
            var generationInfo = deployType == DeployType.BaselineExistingDatabase
                ? _scriptGenerationInfoFactory.GetPatchScriptWithBaselineGenerationInfo(connectionStrategy, scripts, projectRoot, databaseProject.Settings, false)
                : _scriptGenerationInfoFactory.GetPatchScriptGenerationInfo(connectionStrategy, scripts, projectRoot, databaseProject.Settings, false);

            // The log messages are written before the file is opened, so they are emitted even if
            // writing the script fails.
            _logMessageWriter.WriteLogMessagesForPatchScriptGeneration(generationInfo, target, patchScriptPath);
            // The writer is disposed, even on failure, so the file is closed before Execute moves
            // on to the deploy preview.
            using (var writer = _patchScriptStreamWriterFactory.CreatePatchScriptStreamWriter(patchScriptPath))
            {
                if (connectionStrategy.IsAzure)
                    _patchScriptGenerator.GenerateScriptForAzure(writer, generationInfo);
                else
                    _patchScriptGenerator.GenerateScript(writer, generationInfo);
            }
        }
    }
}

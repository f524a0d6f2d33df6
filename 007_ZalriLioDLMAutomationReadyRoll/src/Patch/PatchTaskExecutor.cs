/*
 * Generates patch artifacts for one project and database and returns their text. Execute opens an
 * engine and a temporary folder, and both are disposed on exit. It builds a PatchTaskRequest that
 * points the engine's output at an artifacts subfolder, with file names derived from the project
 * and database. It then runs the patch performer and reads the patch script, diff report and drift
 * report back through the file-system abstraction. These reads happen inside the temporary
 * folder's using block, before it is disposed. A failed result raises a TerminatingException
 * instead.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.Versioning.Core.BuildExecution.Patching;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Patch
{
    internal class PatchTaskExecutor : IPatchTaskExecutor
    {
        private readonly IFileSystem _fileSystem;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        /// <summary>
        /// Invoked once per Execute, so each patch run gets its own engine.
        /// </summary>
        private readonly Func<IReadyRollEngine> _readyRollLifetimeScopeFactory;

        public PatchTaskExecutor(Func<IReadyRollEngine> readyRollLifetimeScopeFactory, IFileSystem fileSystem, ITemporaryFolderFactory temporaryFolderFactory)
        {
            _readyRollLifetimeScopeFactory = readyRollLifetimeScopeFactory;
            _fileSystem = fileSystem;
            _temporaryFolderFactory = temporaryFolderFactory;
        }

        public PatchTaskOutput Execute(IDatabaseProject readyRollDatabaseProject, PatchTaskExecutorParameters patchTaskExecutorParameters)
        {
            using (var readyRollEngine = _readyRollLifetimeScopeFactory.Invoke())
            {
                using (var temporaryOutputDirectory = _temporaryFolderFactory.CreateFolder())
                {
                    // A null FullPath throws InvalidOperationException before any engine work.
                    // Otherwise, output goes to an "artifacts" subfolder of the temporary folder.
                    var outputDir = Path.Combine(temporaryOutputDirectory.FullPath ?? throw new InvalidOperationException(), "artifacts");
                    var projectFileNameWithoutExtension = Path.GetFileNameWithoutExtension(patchTaskExecutorParameters.SqlProjFileName);

                    // For project "Db.sqlproj" and database "Sales", this gives
                    // Db_Sales_Patch.sql, Db_Sales_DiffReport.html and so on. The same variables
                    // are reused when reading the files back, so the written and read names stay
                    // in step.
                    var patchScriptFileName = $"{projectFileNameWithoutExtension}_{patchTaskExecutorParameters.Database}_Patch.sql";
                    var deployReportFileName = $"{projectFileNameWithoutExtension}_{patchTaskExecutorParameters.Database}_DiffReport.html";
                    var deployReportSummaryFileName = $"{projectFileNameWithoutExtension}_{patchTaskExecutorParameters.Database}_DiffReportSummary.html";
                    var driftReportFileName = $"{projectFileNameWithoutExtension}_{patchTaskExecutorParameters.Database}_DriftReport.html";
                    var driftReportScriptFilename = $"{projectFileNameWithoutExtension}_{patchTaskExecutorParameters.Database}_DriftSyncScript.sql";

                    // With no snapshot path the deploy preview is skipped. Any report file that is
                    // then not written reads back as null.
                    var skipDeployPreview = patchTaskExecutorParameters.SnapshotPath == null;
                    
                    // Drift analysis is always requested. The summary and drift sync script are
                    // named here but never read back.
                    var builderTaskRequest = new PatchTaskRequest()
                    {
                        ReportStyle = "Interactive",
                        ConnectionString = patchTaskExecutorParameters.ConnectionString,
                        DatabaseName = patchTaskExecutorParameters.Database,
                        OutputDirectory = outputDir,
                        DatabaseProject = readyRollDatabaseProject,
                        SnapshotPackagePath = patchTaskExecutorParameters.SnapshotPath,

                        PatchScriptName = patchScriptFileName,
                        SkipDeployPreview = skipDeployPreview,
                        SkipDriftAnalysis = false,
                        DeployPreviewReportFileName = deployReportFileName,
                        DeployPreviewSummaryFileName = deployReportSummaryFileName,
                        DriftReportFileName = driftReportFileName,
                        DriftSyncScriptFileName = driftReportScriptFilename
                    };

                    // CancellationToken.None means the patch run cannot be cancelled from here.
                    var taskResult = readyRollEngine.GetPatchTaskPerformer().Execute(builderTaskRequest, CancellationToken.None);
                    if (taskResult.Succeeded)
                    {
                        // Each file is read only if it exists; otherwise its value is null, so any
                        // PatchTaskOutput property can be null.
                        var patchScriptContents = ReadFileContent(outputDir, patchScriptFileName);
                        var diffReportContents = ReadFileContent(outputDir, deployReportFileName);
                        var driftReportContents = ReadFileContent(outputDir, driftReportFileName);
                        return new PatchTaskOutput(patchScript: patchScriptContents, diffReport: diffReportContents, driftReport: driftReportContents);
                    }

                    // Reached only when the performer reports failure. Both using blocks dispose
                    // the folder and the engine as the exception propagates.
                    throw TerminatingException.New(CoreErrors.ReleaseArtifactGenerationFailure, null, projectFileNameWithoutExtension, projectFileNameWithoutExtension);
                }
            }
        }

        /// <summary>
        /// Reads the file as UTF-8 text, or returns null when it is missing rather than throwing.
        /// </summary>
        private string ReadFileContent(string outputDirectory, string fileName)
        {
            var filePath = Path.Combine(outputDirectory, fileName);
            if (_fileSystem.FileExists(filePath))
                return _fileSystem.ReadAllText(filePath, Encoding.UTF8);
            return null;
        }
    }

    /// <summary>
    /// SnapshotPath may be null, which switches off the deploy preview in Execute.
    /// </summary>
    public class PatchTaskExecutorParameters
    {
        public PatchTaskExecutorParameters(string sqlProjFileName, string database, string connectionString, string snapshotPath)
        {
            SqlProjFileName = sqlProjFileName;
            Database = database;
            ConnectionString = connectionString;
            SnapshotPath = snapshotPath;
        }

        public string SqlProjFileName { get; }

        public string Database { get; }

        public string ConnectionString { get; }

        public string SnapshotPath { get; }
    }

    /// <summary>
    /// Holds the text of the three artifacts; a property is null when its file was not produced.
    /// </summary>
    public class PatchTaskOutput
    {
        public PatchTaskOutput(string patchScript, string diffReport, string driftReport)
        {
            PatchScript = patchScript;
            DiffReport = diffReport;
            DriftReport = driftReport;
        }

        public string DiffReport { get; }

        public string DriftReport { get; }

        public string PatchScript { get; }
    }
}

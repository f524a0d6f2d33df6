/*
 * Produces a release artifact for a database project against a given database. It lays the build
 * artifact out in a temporary folder, runs the patch task to get a patch script with diff and
 * drift reports, reads the migration log state and packages these with the build's project and
 * snapshot bytes. The folder lives only for the call, so everything the task needs is written
 * first, and the returned artifact keeps the original bytes rather than file paths.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Domain.BuildArtifacts;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.ReadyRoll.MigrationLog;
using ZalriLio.DLMAutomation.ReadyRoll.Patch;
using ZalriLio.DLMAutomation.ReadyRoll.Project;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    internal class ZalrilioDatabaseReleaseArtifactGenerator : IZalrilioDatabaseReleaseArtifactGenerator
    {
        private readonly IFileSystem _fileSystem;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IPatchTaskExecutor _patchTaskExecutor;
        private readonly IReadyRollDatabaseProjectCreator _databaseProjectCreator;
        private readonly IMigrationLogStateRetriever _migrationLogStateRetriever;

        public ZalrilioDatabaseReleaseArtifactGenerator(
            IFileSystem fileSystem,
            ITemporaryFolderFactory temporaryFolderFactory,
            IPatchTaskExecutor patchTaskExecutor,
            IReadyRollDatabaseProjectCreator databaseProjectCreator,
            IMigrationLogStateRetriever migrationLogStateRetriever)
        {
            _fileSystem = fileSystem;
            _temporaryFolderFactory = temporaryFolderFactory;
            _patchTaskExecutor = patchTaskExecutor;
            _databaseProjectCreator = databaseProjectCreator;
            _migrationLogStateRetriever = migrationLogStateRetriever;
        }

        public ZalrilioDatabaseReleaseArtifact GenerateReleaseArtifact(ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, DatabaseConnection databaseConnection)
        {
            using (ITemporaryFolder temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                // Dependencies go to a named subfolder, which later becomes the project's
                // intermediate output path.
                string dependencyOutputPath = Path.Combine(temporaryFolder.FullPath, "rg_projectDependencies");
                var zalrilioDatabaseProject = zalrilioDatabaseBuildArtifact.ZalrilioDatabaseProject;
                _fileSystem.WriteFilesToDisk(temporaryFolder.FullPath, zalrilioDatabaseProject.Files);
                WriteDependenciesToDisk(zalrilioDatabaseBuildArtifact, dependencyOutputPath);
                // Returns null when the build artifact has no snapshot, and that null becomes the
                // snapshot path in the patch parameters.
                string snapshotPath = WriteSnapshotToDisk(zalrilioDatabaseBuildArtifact, temporaryFolder);

                var patchTaskExecutorParameters = new PatchTaskExecutorParameters(
                    zalrilioDatabaseProject.SqlProjFileName,
                    databaseConnection.Database,
                    databaseConnection.ConnectionString.UnmaskedValue,
                    snapshotPath);

                var databaseProject = _databaseProjectCreator.CreateDatabaseProject(
                    temporaryFolder,
                    patchTaskExecutorParameters.SqlProjFileName,
                    patchTaskExecutorParameters.ConnectionString);

                // Set after the project is created and before the patch task runs, so the task
                // sees the dependency folder; the path is set even when WriteDependenciesToDisk
                // wrote nothing.
                databaseProject.Settings.IntermediateOutputPath = dependencyOutputPath;

                var patchTaskOutput = _patchTaskExecutor.Execute(databaseProject, patchTaskExecutorParameters);

                // Read after the patch task, with the unmasked connection string and the migration
                // log schema name from the project settings, and stored in the artifact as the
                // pre-release state.
                var preReleaseMigrationLogState = _migrationLogStateRetriever.GetSnapshot(
                    databaseConnection.ConnectionString.UnmaskedValue,
                    databaseProject.Settings.MigrationLogSchemaName);

                // The project and snapshot bytes come straight from the build artifact, not from
                // the temporary files.
                return new ZalrilioDatabaseReleaseArtifact(
                    patchTaskOutput.PatchScript,
                    patchTaskOutput.DiffReport,
                    patchTaskOutput.DriftReport,
                    zalrilioDatabaseBuildArtifact.ZalrilioDatabaseProject,
                    zalrilioDatabaseBuildArtifact.SnapshotPackageBytes,
                    preReleaseMigrationLogState);
            }
        }

        private void WriteDependenciesToDisk(ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, string projectDependencyFolderPath)
        {
            // A build artifact without dependencies writes nothing, and the subfolder is not
            // created by this method.
            if (zalrilioDatabaseBuildArtifact.ProjectDependencies == null)
            {
                return;
            }

            _fileSystem.WriteFilesToDisk(projectDependencyFolderPath, zalrilioDatabaseBuildArtifact.ProjectDependencies);
        }

        private string WriteSnapshotToDisk(ZalrilioDatabaseBuildArtifact zalrilioDatabaseBuildArtifact, ITemporaryFolder temporaryFolder)
        {
            if (zalrilioDatabaseBuildArtifact.SnapshotPackageBytes == null)
            {
                return null;
            }

            string snapshotPath = Path.Combine(temporaryFolder.FullPath, "snapshot.bin");
            _fileSystem.WriteAllBytes(snapshotPath, zalrilioDatabaseBuildArtifact.SnapshotPackageBytes);

            return snapshotPath;
        }
    }
}

/*
 * Deploys a release artifact built for a database project. The project files, snapshot bytes and
 * patch script are written into one temporary folder, a database project is opened there against
 * the target, an optional pre-check runs, and then the deploy task executes. All of this happens
 * inside the using block, because the folder and its files are removed when it is disposed.
 */
using System.IO;
using System.Text;
using ZalriLio.DLMAutomation.Compare.DeployRelease;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.ReadyRoll.Deploy;
using ZalriLio.DLMAutomation.ReadyRoll.Project;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    internal class ZalrilioDatabaseReleaseArtifactExecutor : IZalrilioDatabaseReleaseArtifactExecutor
    {
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IFileSystem _fileSystem;
        private readonly IDeployTaskExecutor _deployTaskExecutor;
        private readonly IReadyRollDatabaseProjectCreator _databaseProjectCreator;
        private readonly IZalrilioDatabaseReleaseChecker _releaseChecker;

        public ZalrilioDatabaseReleaseArtifactExecutor(
            ITemporaryFolderFactory temporaryFolderFactory,
            IFileSystem fileSystem,
            IDeployTaskExecutor deployTaskExecutor,
            IReadyRollDatabaseProjectCreator databaseProjectCreator,
            IZalrilioDatabaseReleaseChecker releaseChecker)
        {
            _temporaryFolderFactory = temporaryFolderFactory;
            _fileSystem = fileSystem;
            _deployTaskExecutor = deployTaskExecutor;
            _databaseProjectCreator = databaseProjectCreator;
            _releaseChecker = releaseChecker;
        }

        public void ApplyZalrilioDatabaseReleaseArtifact(ZalrilioDatabaseReleaseArtifact releaseArtifact, DeployReleaseArtifactParameters deployReleaseArtifactParameters)
        {
            var zalrilioDatabaseProject = releaseArtifact.ZalrilioDatabaseProject;
            var deployTo = deployReleaseArtifactParameters.DeployToDatabase;

            using (ITemporaryFolder temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                _fileSystem.WriteFilesToDisk(temporaryFolder.FullPath, zalrilioDatabaseProject.Files);
                // The snapshot and patch script get fixed names in the folder root; their paths,
                // not their contents, go to the deploy task.
                var previousSnapshotPath = Path.Combine(temporaryFolder.FullPath, "Snapshot.bin");
                _fileSystem.WriteAllBytes(previousSnapshotPath, releaseArtifact.SnapshotPackageBytes);
                var patchScriptPath = Path.Combine(temporaryFolder.FullPath, "PatchScript.sql");
                _fileSystem.WriteAllText(patchScriptPath, releaseArtifact.PatchScript, Encoding.UTF8);

                // The unmasked connection string is passed, both here and to the pre-check, so the
                // deploy task and project receive the full value.
                var deployTaskExecutorParameters = new DeployTaskExecutorParameters(
                    zalrilioDatabaseProject.SqlProjFileName,
                    deployTo.Database,
                    deployTo.ConnectionString.UnmaskedValue,
                    previousSnapshotPath,
                    patchScriptPath);

                // The project is opened from the folder just written, with the project file name
                // and connection string taken from the parameters built above, so the two agree.
                var databaseProject = _databaseProjectCreator.CreateDatabaseProject(
                    temporaryFolder,
                    deployTaskExecutorParameters.SqlProjFileName,
                    deployTaskExecutorParameters.ConnectionString);

                // The pre-check runs against the target before Execute and is left out entirely
                // when SkipPreUpdateSchemaCheck is set.
                if (!deployReleaseArtifactParameters.SkipPreUpdateSchemaCheck)
                {
                    _releaseChecker.PerformPreCheck(releaseArtifact, deployTo.ConnectionString.UnmaskedValue, databaseProject);
                }

                _deployTaskExecutor.Execute(databaseProject, deployTaskExecutorParameters);
            }
        }
    }
}

/*
 * Builds a ZalrilioDatabaseReleaseArtifact from an artifact folder on disk. Import reads the
 * targeted deployment script, which must be present, and loads the Project folder through the
 * project factory. It reads the snapshot, the two HTML reports and the migration log state only if
 * they exist, passing null for any that are absent. The read helpers turn access-denied failures
 * into an ImportDlmDatabaseReleaseFailed terminating error, and for text files also file-not-found
 * failures. That error names the caller's original path description rather than the folder being
 * read.
 */
using System;
using System.IO;
using System.Text;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    internal class ZalrilioDatabaseReleaseArtifactImporter : IZalrilioDatabaseReleaseArtifactImporter
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;
        private readonly IProjectFactory _projectFactory;

        public ZalrilioDatabaseReleaseArtifactImporter(IFileSystem fileSystem, ILog log, IProjectFactory projectFactory)
        {
            _fileSystem = fileSystem;
            _log = log;
            _projectFactory = projectFactory;
        }

        public ZalrilioDatabaseReleaseArtifact Import(string folderPath, string originalPath)
        {
            // The deployment script is read without an existence check, so its absence surfaces
            // through GetFileContents' FileNotFoundException handler as an import error.
            var sql = GetFileContents(Path.Combine(folderPath, ReleaseArtifactLayout.TargetedDeploymentScriptFileName), originalPath);
            // The Project folder is passed to the factory by path; when called from
            // ReleaseArtifactImporter, this is the folder whose presence selected this importer.
            var target = _projectFactory.CreateZalrilioDatabaseProject(Path.Combine(folderPath, ReleaseArtifactLayout.ProjectFolder));
            var snapshot = GetByteContentsIfExists(folderPath, ReleaseArtifactLayout.SnapshotFileName, originalPath);
            // Both HTML reports live under the Reports subfolder, unlike the snapshot and
            // migration log state, which sit at the folder root.
            var reportFolderPath = Path.Combine(folderPath, ReleaseArtifactLayout.ReportsFolder);
            var changesReport = GetFileContentsIfExists(reportFolderPath, ReleaseArtifactLayout.ChangesHtmlFilename, originalPath);
            var driftReport = GetFileContentsIfExists(reportFolderPath, ReleaseArtifactLayout.DriftHtmlFilename, originalPath);
            var preReleaseMigrationLogState = GetFileContentsIfExists(folderPath, ReleaseArtifactLayout.PreReleaseMigrationLogStateFileName, originalPath);

            return new ZalrilioDatabaseReleaseArtifact(
                sql,
                changesReport,
                driftReport,
                target,
                snapshot,
                preReleaseMigrationLogState);
        }

        /// <summary>
        /// Optional binary file: a missing file gives null and a verbose log line rather than an
        /// error.
        /// </summary>
        private byte[] GetByteContentsIfExists(string folderPath, string fileName, string originalPath)
        {

            var filePath = Path.Combine(folderPath, fileName);

            if (_fileSystem.FileExists(filePath))
                return GetFileBytes(filePath, originalPath);

            _log.Verbose($"The file {fileName} is not present in Zalrilio Database Release Artifact.");

            return null;
        }

        /// <summary>
        /// Text counterpart of GetByteContentsIfExists with the same null-on-missing rule.
        /// </summary>
        private string GetFileContentsIfExists(string folderPath,string fileName, string originalPath)
        {
            var filePath = Path.Combine(folderPath, fileName);
            if (_fileSystem.FileExists(filePath))
                return GetFileContents(filePath, originalPath);

            _log.Verbose($"The file {fileName} is not present in Zalrilio Database Release Artifact.");
            return null;
        }


        /// <summary>
        /// Reads the file as UTF-8 text; both handled exceptions become the same error code with a
        /// message naming just the file name, and the caught exception is passed along to
        /// TerminatingException.New.
        /// </summary>
        private string GetFileContents(string path, string originalPathDescription)
        {
            var fileName = Path.GetFileName(path);
            try
            {
                return _fileSystem.ReadAllText(path, new UTF8Encoding(false));
            }
            catch (FileNotFoundException exception)
            {
                throw TerminatingException.New(
                    CoreErrors.ImportDlmDatabaseReleaseFailed,
                    exception,
                    originalPathDescription,
                    originalPathDescription,
                    ImportErrorMessages.GetFileNotFoundErrorMessage(fileName));
            }
            catch (UnauthorizedAccessException exception)
            {
                throw TerminatingException.New(
                    CoreErrors.ImportDlmDatabaseReleaseFailed,
                    exception,
                    originalPathDescription,
                    originalPathDescription,
                    ImportErrorMessages.GetFileAccessDeniedErrorMessage(fileName));
            }
        }

        /// <summary>
        /// Binary reads handle only access denial; in the shown code this is called only after
        /// FileExists has succeeded in GetByteContentsIfExists.
        /// </summary>
        private byte[] GetFileBytes(string path, string originalPathDescription)
        {
            var fileName = Path.GetFileName(path);
            try
            {
                return _fileSystem.ReadAllBytes(path);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw TerminatingException.New(
                    CoreErrors.ImportDlmDatabaseReleaseFailed,
                    exception,
                    originalPathDescription,
                    originalPathDescription,
                    ImportErrorMessages.GetFileAccessDeniedErrorMessage(fileName));
            }
        }
    }
}

/*
 * Loads a release artifact from a path that may be a zip file or a folder. Import tells the two
 * apart through the file system. ImportFromFile checks the archive and extracts it to a temporary
 * folder. ImportFromFolder then decides the artifact kind from which subfolders are present and
 * hands off to the matching importer. A missing path, a file that isn't a zip, or a folder with
 * neither known layout each end in a terminating error.
 */
using System.IO;
using ZalriLio.DLMAutomation.Compare.Domain.ReleaseArtifacts;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Compare.Import
{
    internal class ReleaseArtifactImporter : IReleaseArtifactImporter
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;
        private readonly IZipper _zipper;
        private readonly ITemporaryFolderFactory _temporaryFolderFactory;
        private readonly IDatabaseReleaseImporter _databaseReleaseImporter;
        private readonly IZalrilioDatabaseReleaseArtifactImporter _zalrilioDatabaseReleaseArtifactImporter;

        public ReleaseArtifactImporter(IFileSystem fileSystem, ILog log, IZipper zipper, ITemporaryFolderFactory temporaryFolderFactory, IDatabaseReleaseImporter databaseReleaseImporter, IZalrilioDatabaseReleaseArtifactImporter zalrilioDatabaseReleaseArtifactImporter)
        {
            _fileSystem = fileSystem;
            _log = log;
            _zipper = zipper;
            _temporaryFolderFactory = temporaryFolderFactory;
            _databaseReleaseImporter = databaseReleaseImporter;
            _zalrilioDatabaseReleaseArtifactImporter = zalrilioDatabaseReleaseArtifactImporter;
        }

        public IReleaseArtifact Import(string path, string parameterName)
        {
            Guard.ArgumentNotNull(path, nameof(path));

            // Files are checked before directories, and the description passed on keeps the
            // caller's path, so errors raised later name it rather than the temporary extraction
            // folder.
            if (_fileSystem.FileExists(path))
            {
                _log.Info($"Importing database deployment resources from file '{path}'.");
                return ImportFromFile(path, $"Release artifact: '{path}'", parameterName);
            }

            if (_fileSystem.DirectoryExists(path))
            {
                _log.Info($"Importing database deployment resources from folder '{path}'.");
                return ImportFromFolder(path, $"Release artifact folder: '{path}'");
            }

            throw TerminatingException.New(CoreErrors.PathNotFound, null, path, path);
        }

        private IReleaseArtifact ImportFromFile(string path, string originalPathDescription, string parameterName)
        {
            // parameterName is used only here, to tell the user which parameter supplied the
            // non-zip file.
            if (!_zipper.IsZipFile(path))
            {
                throw TerminatingException.New(CoreErrors.PackageIsNotAValidZipArchive, null, path, path, parameterName);
            }

            // The folder importer runs inside the using block, while the extracted files still
            // exist; the artifact it returns is what leaves the block.
            using (var temporaryFolder = _temporaryFolderFactory.CreateFolder())
            {
                _zipper.ExtractToDirectory(path, temporaryFolder.FullPath);

                return ImportFromFolder(temporaryFolder.FullPath, originalPathDescription);
            }
        }

        private IReleaseArtifact ImportFromFolder(string path, string description)
        {
            // The Project folder is tested first, so a folder holding both 'Project' and
            // 'States/Source' is imported as a ZalrilioDatabaseReleaseArtifact.
            if (_fileSystem.DirectoryExists(Path.Combine(path, ReleaseArtifactLayout.ProjectFolder)))
                return _zalrilioDatabaseReleaseArtifactImporter.Import(path, description);

            if (_fileSystem.DirectoryExists(Path.Combine(path, ReleaseArtifactLayout.StatesFolder, "Source")))
                return _databaseReleaseImporter.ImportFromFolder(path, description);

            throw TerminatingException.New(CoreErrors.InvalidReleaseArtifact, null, path, description);
        }
    }
}

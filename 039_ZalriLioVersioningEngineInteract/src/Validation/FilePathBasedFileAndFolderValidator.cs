/*
 * Validates projects that use the file-path ordering strategy by checking the migrations folder
 * and then each of its subfolders in turn. Every folder that directly holds scripts must use one
 * prefix length for its own scripts. Such a folder must also have no subfolders, so scripts can
 * sit only in leaf folders. Nothing is checked when the project has no migration scripts at all.
 */
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class FilePathBasedFileAndFolderValidator : IMigrationFileAndFolderValidator
    {
        private readonly IFolderRetriever _folderRetriever;
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IMigrationFolderRetriever _migrationFolderRetriever;
        private readonly IFilePrefixValidator _filePrefixValidator;

        public FilePathBasedFileAndFolderValidator(IFolderRetriever folderRetriever, IScriptFileRetriever scriptFileRetriever, IMigrationFolderRetriever migrationFolderRetriever, IFilePrefixValidator filePrefixValidator)
        {
            _folderRetriever = folderRetriever;
            _scriptFileRetriever = scriptFileRetriever;
            _migrationFolderRetriever = migrationFolderRetriever;
            _filePrefixValidator = filePrefixValidator;
        }

        public MigrationOrderingStrategy StrategyType => MigrationOrderingStrategy.FilePath;

        public void Validate(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var scripts = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo).ToList();

            if (scripts.Count == 0)
            {
                return;
            }

            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            ValidateFolder(migrationsFolderPath);

            // Sorting the paths makes the folders, and so the first failure thrown, come in a
            // stable order.
            var subFolders = _migrationFolderRetriever.GetSubFoldersRecursively(migrationsFolderPath)
                .OrderBy(x => x).ToList();

            foreach (var subFolder in subFolders)
            {
                ValidateFolder(subFolder);
            }
        }

        private void ValidateFolder(string folderPath)
        {
            // Prefix lengths are compared only within one folder, so scripts in different folders
            // may use different widths.
            var migrationScripts = _scriptFileRetriever.GetScriptsFromDirectory(folderPath).ToList();

            // A folder with no scripts of its own is skipped, so it may freely contain subfolders.
            if (!migrationScripts.Any())
            {
                return;
            }

            _filePrefixValidator.ValidateFilePrefixLengthsEqual(migrationScripts);

            // This check runs only for folders that hold scripts, and it fails when such a folder
            // also has any subfolder.
            if (_migrationFolderRetriever.GetSubFoldersRecursively(folderPath).Any())
            {
                throw new VersioningEngineException($"Migration Folder {folderPath} contains both folders and migration scripts");
            }
        }
    }
}

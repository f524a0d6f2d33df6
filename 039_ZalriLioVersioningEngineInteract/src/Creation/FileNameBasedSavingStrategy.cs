/*
 * Chooses where a new migration script is saved, and what it is named, when migrations are ordered
 * by file name alone. The next name comes from the newest script found anywhere under the
 * migrations folder, whichever subfolder it sits in. A suggested save location is accepted if it
 * is the migrations folder itself, if it holds no scripts, or if its last script is also the last
 * script of the migrations folder. This strategy never supplies a baseline folder.
 */
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal sealed class FileNameBasedSavingStrategy : IMigrationSavingStrategy
    {
        /// <summary>
        /// A width of 4 makes the first script of an empty project start with "0001".
        /// </summary>
        private const int DefaultMigrationScriptPrefixLength = 4;

        private readonly IFolderRetriever _folderRetriever;
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IMigrationScriptFileNameGenerator _migrationScriptFileNameGenerator;

        public MigrationOrderingStrategy StrategyType { get; } = MigrationOrderingStrategy.FileName;

        public FileNameBasedSavingStrategy(IFolderRetriever folderRetriever,
                                           IScriptFileRetriever scriptFileRetriever,
                                           IMigrationScriptFileNameGenerator migrationScriptFileNameGenerator)
        {
            _folderRetriever = folderRetriever;
            _scriptFileRetriever = scriptFileRetriever;
            _migrationScriptFileNameGenerator = migrationScriptFileNameGenerator;
        }

        /// <summary>
        /// The folderPath argument is not used here, so numbering always continues from the whole
        /// migrations tree. For example, with "999_a.sql" and "1000_b.sql", the widths 3 and 4 put
        /// "1000_b.sql" last, although plain string order would place it first.
        /// </summary>
        public string GenerateNextMigrationName(string folderPath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            var files = _scriptFileRetriever.GetScriptsFromDirectoryRecursively(migrationsFolderPath).ToList();
            if (!files.Any())
                return _migrationScriptFileNameGenerator.GenerateDefaultScriptFileName(DefaultMigrationScriptPrefixLength);

            // Orders by file name alone, with folders ignored: by the width of the numeric prefix,
            // then with the default string ordering.
            var latestFile = files.OrderBy(x => Path.GetFileName(x).TakeWhile(char.IsDigit).Count()).ThenBy(Path.GetFileName).Last();
            // The generator adds one to the chosen file's prefix and keeps its padded width, so
            // "0010_x.sql" leads to "0011".
            return _migrationScriptFileNameGenerator.GenerateNextMigrationScriptFileName(latestFile);
        }

        public string GetBaselineFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Callers get null because no baseline folder exists under file-name ordering.
            return null;
        }

        public string GetDefaultSaveLocationForNewMigration(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
        }

        public bool IsExpectedSaveLocation(string suggestedSaveLocation, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var defaultSaveLocation = GetDefaultSaveLocationForNewMigration(projectFileSystemInfo);
            // The ordinal, case-insensitive comparison treats paths that differ only in letter
            // case as equal. Paths that differ in any other way, such as a trailing separator, are
            // not equal.
            return defaultSaveLocation.Equals(suggestedSaveLocation, System.StringComparison.OrdinalIgnoreCase)
                   || FolderIsEmptyOrContainsLastMigration(suggestedSaveLocation, defaultSaveLocation);
        }

        /// <summary>
        /// Both folders are scanned recursively and sorted by file name with the default string
        /// ordering, without the prefix-width step that GenerateNextMigrationName uses.
        /// </summary>
        private bool FolderIsEmptyOrContainsLastMigration(string saveLocation, string defaultSaveLocation)
        {
            var files = _scriptFileRetriever
                .GetScriptsFromDirectoryRecursively(saveLocation)
                .OrderBy(Path.GetFileName)
                .ToList();
            if (files.Any() == false)
                return true;

            // Last throws InvalidOperationException if the default location yields no scripts
            // while saveLocation yields some.
            var lastMigration = _scriptFileRetriever
                .GetScriptsFromDirectoryRecursively(defaultSaveLocation)
                .OrderBy(Path.GetFileName)
                .Last();
            // Full paths are compared, so this holds only when the newest script itself lies under
            // saveLocation, for instance when saveLocation is the subfolder that contains it.
            return files.Last().Equals(lastMigration, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}

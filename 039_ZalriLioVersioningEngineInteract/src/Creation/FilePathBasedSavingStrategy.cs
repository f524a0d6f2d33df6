/*
 * Chooses where a new migration script is saved, and what it is named, when migrations are ordered
 * by their full path. New scripts go to the last leaf folder under the migrations folder in plain
 * string order. Numbering continues only from the scripts directly inside the target folder. Under
 * folder-based baselining, the first subfolder in that same order is the baseline. A suggested
 * location is accepted unless it has subfolders, in which case an exception is thrown.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal sealed class FilePathBasedSavingStrategy : IMigrationSavingStrategy
    {
        /// <summary>
        /// A width of 3 makes the first script in an empty folder start with "001".
        /// </summary>
        private const int DefaultMigrationScriptPrefixLength = 3;

        private readonly IFolderRetriever _folderRetriever;
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IMigrationFolderRetriever _migrationFolderRetriever;
        private readonly IMigrationScriptFileNameGenerator _migrationScriptFileNameGenerator;

        public MigrationOrderingStrategy StrategyType { get; } = MigrationOrderingStrategy.FilePath;

        public FilePathBasedSavingStrategy(IFolderRetriever folderRetriever,
                                           IScriptFileRetriever scriptFileRetriever,
                                           IMigrationFolderRetriever migrationFolderRetriever,
                                           IMigrationScriptFileNameGenerator migrationScriptFileNameGenerator)
        {
            _folderRetriever = folderRetriever;
            _scriptFileRetriever = scriptFileRetriever;
            _migrationFolderRetriever = migrationFolderRetriever;
            _migrationScriptFileNameGenerator = migrationScriptFileNameGenerator;
        }

        public string GenerateNextMigrationName(string folderPath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Only the folder itself is scanned, not its subfolders, so numbering restarts in each
            // folder: an empty new folder gets "001" even when other folders hold higher numbers.
            var files = _scriptFileRetriever.GetScriptsFromDirectory(folderPath).ToList();
            if (!files.Any())
                return _migrationScriptFileNameGenerator.GenerateDefaultScriptFileName(DefaultMigrationScriptPrefixLength);

            // Scripts sort by the width of their numeric prefix first, so a prefix that outgrew
            // the padding still comes last.
            var latestFilePath = files.OrderBy(x => Path.GetFileName(x).TakeWhile(char.IsDigit).Count()).ThenBy(x => x).Last();
            return _migrationScriptFileNameGenerator.GenerateNextMigrationScriptFileName(latestFilePath);
        }

        public string GetBaselineFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Only folder-based baselining has a baseline folder; for any other setting the result
            // is null.
            if (projectFileSystemInfo.DatabaseProjectSettings.BaseliningStrategy != BaseliningStrategy.FolderBased)
                return null;

            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            var folderPaths = _migrationFolderRetriever.GetSubFolders(migrationsFolderPath);
            // The order is plain string order, so subfolders named "9" and "10" put "10" first,
            // and "10" becomes the baseline. FirstOrDefault gives null when there are no
            // subfolders.
            return OrderMigrationPaths(folderPaths).FirstOrDefault();
        }

        public string GetDefaultSaveLocationForNewMigration(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            var leaves = _migrationFolderRetriever.GetLeafFolders(migrationsFolderPath);
            // Last throws InvalidOperationException if the retriever yields no leaf folders.
            return OrderMigrationPaths(leaves).Last();
        }

        /// <exception cref="VersioningEngineException">suggestedSaveLocation contains sub-folders</exception>
        public bool IsExpectedSaveLocation(string suggestedSaveLocation, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // The search is recursive, so a subfolder at any depth triggers the exception.
            // Otherwise the result is true, because this strategy has no case that returns false.
            if (_migrationFolderRetriever.GetSubFoldersRecursively(suggestedSaveLocation).Any())
                throw new VersioningEngineException("It is not permitted to add a migration script to a folder containing sub-folders");

            return true;
        }

        /// <summary>
        /// The baseline lookup and the default save location share this ordering, so both read the
        /// folder list in the same whole-path string order.
        /// </summary>
        private static IEnumerable<string> OrderMigrationPaths(IEnumerable<string> enumerable)
        {
            return enumerable.OrderBy(x => x);
        }
    }
}

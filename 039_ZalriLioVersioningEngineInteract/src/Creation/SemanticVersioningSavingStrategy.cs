/*
 * Chooses where and under what name a migration script is saved when scripts live in subfolders
 * named after semantic versions. The next number comes from the latest script in the target folder
 * tree, ordered by the version parsed from its parent folder, then by prefix width, then by name.
 * New migrations go to the default version folder when no version folders exist or the project
 * version is ahead of the last migration version. Otherwise they go to the last existing version
 * folder. A suggested folder must be an existing version folder or the default location, and only
 * the default location counts as expected.
 */
using System;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Versioning;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    /// <summary>
    /// All migration scripts are store in a single folder with subfolders for each version
    /// </summary>
    internal sealed class SemanticVersioningSavingStrategy : IMigrationSavingStrategy
    {
        /// <summary>
        /// A width of 3 makes the first script start with "001".
        /// </summary>
        private const int DefaultMigrationScriptPrefixLength = 3;

        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly ISemanticVersionParser _semanticVersionParser;
        private readonly ISemanticVersionFolderRetriever _semanticVersionFolderRetriever;
        private readonly IMigrationScriptFileNameGenerator _migrationScriptFileNameGenerator;
        private readonly IMigrationVersioningStrategyFactory _migrationVersioningStrategyFactory;
        private readonly IFolderRetriever _folderRetriever;

        public MigrationOrderingStrategy StrategyType { get; } = MigrationOrderingStrategy.SemanticVersioning;

        public SemanticVersioningSavingStrategy(IScriptFileRetriever scriptFileRetriever,
                                                ISemanticVersionParser semanticVersionParser,
                                                ISemanticVersionFolderRetriever semanticVersionFolderRetriever,
                                                IMigrationScriptFileNameGenerator migrationScriptFileNameGenerator,
                                                IMigrationVersioningStrategyFactory migrationVersioningStrategyFactory,
                                                IFolderRetriever folderRetriever)
        {
            _scriptFileRetriever = scriptFileRetriever;
            _semanticVersionParser = semanticVersionParser;
            _semanticVersionFolderRetriever = semanticVersionFolderRetriever;
            _migrationScriptFileNameGenerator = migrationScriptFileNameGenerator;
            _migrationVersioningStrategyFactory = migrationVersioningStrategyFactory;
            _folderRetriever = folderRetriever;
        }

        public string GenerateNextMigrationName(string folderPath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Scripts are gathered recursively, so a script in a nested folder also takes part in
            // the ordering.
            var files = _scriptFileRetriever.GetScriptsFromDirectoryRecursively(folderPath).ToList();
            if (!files.Any())
                return _migrationScriptFileNameGenerator.GenerateDefaultScriptFileName(DefaultMigrationScriptPrefixLength);

            // Each file's parent folder name is parsed as a semantic version, so a script whose
            // folder name isn't a version reaches the parser as is. Inside one version, names sort
            // by the width of their numeric prefix, then with the default string ordering.
            var sortedFiles = files.OrderBy(x => _semanticVersionParser.Parse(Path.GetFileName(Path.GetDirectoryName(x))))
                                   .ThenBy(x => Path.GetFileName(x).TakeWhile(char.IsDigit).Count())
                                   .ThenBy(Path.GetFileName);
            // Because the version is the first sort key, a script in 1.0.0 with a high prefix
            // still ranks below any script in a newer version folder.
            var latestFile = sortedFiles.Last();
            return _migrationScriptFileNameGenerator.GenerateNextMigrationScriptFileName(latestFile);
        }

        public string GetBaselineFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            if (projectFileSystemInfo.DatabaseProjectSettings.BaseliningStrategy != BaseliningStrategy.FolderBased)
                return null;

            // When no version folders exist, the default version folder becomes the baseline, even
            // though it may not exist on disk yet.
            return _semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo).FirstOrDefault() ?? GetDefaultVersionFolderPath(projectFileSystemInfo);
        }

        public string GetDefaultSaveLocationForNewMigration(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var versioningStrategy = _migrationVersioningStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);

            var existingVersionFolders = _semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo);
            // If folders 1.0.0 and 1.1.0 exist and the project is not ahead, the result is the
            // 1.1.0 folder. If the project is ahead, the result is the default version folder,
            // which MigrationGenerator creates when it writes.
            if (!existingVersionFolders.Any() || versioningStrategy.IsProjectVersionAheadOfLastMigrationVersion(projectFileSystemInfo))
                return GetDefaultVersionFolderPath(projectFileSystemInfo);
            return existingVersionFolders.Last();
        }

        private string GetDefaultVersionFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var versioningStrategy = _migrationVersioningStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);
            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            // When the versioning strategy reports no default version, "1.0.0" is used as the
            // folder name.
            var currentVersion = versioningStrategy.GetDefaultVersion(projectFileSystemInfo)?.ToString() ?? "1.0.0";
            return Path.Combine(migrationsFolderPath, currentVersion);
        }

        /// <exception cref="VersioningEngineException">suggestedSaveLocation is not a valid semantic version folder</exception>
        public bool IsExpectedSaveLocation(string suggestedSaveLocation, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Validation runs first, so an invalid folder throws rather than returning false.
            ValidateSaveLocation(projectFileSystemInfo, suggestedSaveLocation);

            // An older existing version folder passes validation but returns false. True is
            // returned only when the suggestion is the default location, compared without regard
            // to letter case.
            return GetDefaultSaveLocationForNewMigration(projectFileSystemInfo).Equals(suggestedSaveLocation, StringComparison.OrdinalIgnoreCase);
        }

        private void ValidateSaveLocation(ProjectFileSystemInfo projectFileSystemInfo, string suggestedSaveLocation)
        {
            if (IsValidSemanticVersioningFolder(projectFileSystemInfo, suggestedSaveLocation))
                return;

            // The message is built with \r\n line breaks and names only the last segment of the
            // folder path.
            throw new VersioningEngineException($"The selected folder '{Path.GetFileName(suggestedSaveLocation)}' is not a valid container for migration scripts.\r\n" +
                                                "Folders that contain migrations should follow these rules:\r\n" +
                                                "\r\n" +
                                                "  * The folder must have a valid SemVer name\r\n" +
                                                "    eg. 1.1.0 or 1.2.1-MyRelease\r\n" +
                                                "  * The folder must not contain other folders\r\n" +
                                                "    ie. the folder must be a 'leaf' of the folder tree\r\n" +
                                                "\r\n" +
                                                "Please select a different folder to add a new migration.");
        }

        private bool IsValidSemanticVersioningFolder(ProjectFileSystemInfo projectFileSystemInfo, string suggestedSaveLocation)
        {
            // The default location is accepted even when that folder does not exist yet, because
            // it is checked separately from the existing version folders.
            return _semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo).Any(d => d.Equals(suggestedSaveLocation, StringComparison.OrdinalIgnoreCase))
                   || GetDefaultSaveLocationForNewMigration(projectFileSystemInfo).Equals(suggestedSaveLocation, StringComparison.OrdinalIgnoreCase);
        }
    }
}

/*
 * Validates projects that use the semantic-versioning ordering strategy by checking where
 * migration scripts sit before handing them on for strategy-specific checks. When at least one
 * script exists, it runs three layout checks in a fixed order. No script may sit directly in the
 * migrations root, every script's containing folder name must parse as a semantic version, and
 * every script's folder must be among the folders returned by the semantic version folder
 * retriever. Each check throws a FileException naming the first offending script. Only after all
 * three pass does the strategy chosen from the project settings validate the scripts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Versioning;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class SemanticVersioningFileAndFolderValidator : IMigrationFileAndFolderValidator
    {
        private readonly IFolderRetriever _folderRetriever;
        private readonly ISemanticVersionFolderRetriever _semanticVersionFolderRetriever;
        private readonly IMigrationVersioningStrategyFactory _migrationVersioningStrategyFactory;
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly ISemanticVersionParser _semanticVersionParser;

        public SemanticVersioningFileAndFolderValidator(IScriptFileRetriever scriptFileRetriever, ISemanticVersionParser semanticVersionParser, ISemanticVersionFolderRetriever semanticVersionFolderRetriever, IMigrationVersioningStrategyFactory migrationVersioningStrategyFactory, IFolderRetriever folderRetriever)
        {
            _scriptFileRetriever = scriptFileRetriever;
            _semanticVersionParser = semanticVersionParser;
            _semanticVersionFolderRetriever = semanticVersionFolderRetriever;
            _migrationVersioningStrategyFactory = migrationVersioningStrategyFactory;
            _folderRetriever = folderRetriever;
        }

        public MigrationOrderingStrategy StrategyType => MigrationOrderingStrategy.SemanticVersioning;

        public void Validate(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationScripts = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo).ToList();

            if (migrationScripts.Count == 0)
            {
                return;
            }

            var settings = projectFileSystemInfo.DatabaseProjectSettings;

            // The root check runs first so that a script in the root gets the message about moving
            // it into a version folder, rather than failing the folder-name check on the root
            // folder's own name.
            VerifyNoMigrationsInRoot(projectFileSystemInfo, migrationScripts);
            VerifyNoUnparseableFolders(migrationScripts);
            VerifyMigrationsOnlyInLeafDirectories(projectFileSystemInfo, migrationScripts);

            // The chosen strategy receives the full list of scripts, which by now are known to sit
            // in parseable version folders.
            _migrationVersioningStrategyFactory
                .GetStrategy(settings)
                .ValidateMigrations(projectFileSystemInfo, migrationScripts);
        }

        private void VerifyNoMigrationsInRoot(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> migrationScripts)
        {
            var migrationsFolderPath = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);

            // Only scripts whose immediate directory equals the migrations folder path, ignoring
            // case, match here. Scripts in subfolders do not match.
            var scriptsInRoot = migrationScripts
                .Where(path => migrationsFolderPath.Equals(Path.GetDirectoryName(path), System.StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (scriptsInRoot.Count == 0)
            {
                return;
            }

            var notAllScripts = string.Empty;
            if (scriptsInRoot.Count > 1)
            {
                // Builds the count clause for the message. Three root scripts give "(as well as 2
                // others) ", two give "(as well as 1 other) ", and one leaves the clause empty.
                // The trailing space keeps the sentence spaced correctly.
                notAllScripts = $"(as well as {scriptsInRoot.Count - 1} other{(scriptsInRoot.Count > 2 ? "s" : "")}) ";
            }

            var firstMigrationScriptInRoot = scriptsInRoot.First();

            // Builds only an illustrative target path for the message; nothing is moved.
            var examplePath = GetExpectedSemanticVersionPath(migrationsFolderPath, firstMigrationScriptInRoot);
            throw new FileException($"This script {notAllScripts}is stored in the root folder of the project, rather in a semantic version folder. Please move the script(s) to a subfolder named with a semantic version in the [major].[minor].[patch] format. For example, the path of this script might be {examplePath}", firstMigrationScriptInRoot);
        }

        private void VerifyNoUnparseableFolders(IEnumerable<string> migrationScripts)
        {
            var migrationsWithUnparseableFolder = migrationScripts
                .Where(path => !_semanticVersionParser.IsValidSemanticVersion(Path.GetFileName(Path.GetDirectoryName(path))))
                .ToList();

            if (!migrationsWithUnparseableFolder.Any())
            {
                return;
            }

            var firstMigrationWithUnparseableFolder = migrationsWithUnparseableFolder.First();
            // The folder name is recomputed the same way as in the filter, so the message shows
            // exactly the name that failed to parse.
            var containingFolderName = Path.GetFileName(Path.GetDirectoryName(firstMigrationWithUnparseableFolder));

            throw new FileException(
                $"The name of the containing folder '{containingFolderName}' is not a valid semantic version. Please rename the folder in the [major].[minor].[patch] format, eg. 1.1.1 or 1.2.0-MyVersion, or alternately move the migration to a folder with a semantically valid version name."
                , firstMigrationWithUnparseableFolder
            );
        }

        private void VerifyMigrationsOnlyInLeafDirectories(ProjectFileSystemInfo projectFileSystemInfo, List<string> migrationScripts)
        {
            // The folder retriever is called again for each script inside the filter. A script
            // passes when its directory matches any returned folder path, ignoring case, and fails
            // when it matches none. The error message treats such a failure as the script's folder
            // having subfolders.
            var migrationInNonTerminateDirectory = migrationScripts.Where(path => !_semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo).Any(d => d.Equals(Path.GetDirectoryName(path), System.StringComparison.OrdinalIgnoreCase))).ToList();
            if (!migrationInNonTerminateDirectory.Any())
            {
                return;
            }

            var firstScript = migrationInNonTerminateDirectory.First();

            throw new FileException("This migration is contained in a folder that contains other folders. Please ensure that the migration is contained within a folder that is the 'leaf' of the folder tree." , firstScript);
        }

        private static string GetExpectedSemanticVersionPath(string migrationsFolderPath, string firstMigrationScriptInRoot)
        {
            var fileName = Path.GetFileName(firstMigrationScriptInRoot);
            // Places the file under a 1.0.0 folder in the migrations root. For example,
            // Migrations\001.sql becomes Migrations\1.0.0\001.sql.
            return Path.Combine(migrationsFolderPath, "1.0.0", fileName);
        }
    }
}

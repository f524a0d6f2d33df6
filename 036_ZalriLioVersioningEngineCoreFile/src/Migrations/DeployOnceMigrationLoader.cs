/*
 * Builds a DeployOnceMigration from one script file. It first rejects file names the name parser
 * refuses. It then reads the text through the script reader, and a callback takes the first
 * metadata block with a valid id. Next it may take a semantic version from the parent folder's
 * name. Last, it marks the migration as baseline when the file sits at or below the given baseline
 * folder. Errors about a missing valid id become MigrationMetadataNoValidIdFileException, other
 * engine errors become FileException, and both carry the display name and the file path.
 */
#region

using System;
using System.IO;
using System.Linq;
using log4net;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Metadata;
using ZalriLio.Versioning.Engine.Core.Filesystem.Properties;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;

#endregion

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class DeployOnceMigrationLoader : IDeployOnceMigrationLoader
    {
        static readonly ILog Log = LogManager.GetLogger(typeof(DeployOnceMigrationLoader));

        readonly IScriptReader _scriptReader;
        readonly ISqlAwareMigrationMetadataReader _sqlAwareMigrationMetadataReader;
        readonly IScriptFileNameParser _scriptFileNameParser;
        readonly ISemanticVersionParser _semanticVersionParser;

        public DeployOnceMigrationLoader(IScriptReader scriptReader,
            ISqlAwareMigrationMetadataReader sqlAwareMigrationMetadataReader,
            IScriptFileNameParser scriptFileNameParser,
            ISemanticVersionParser semanticVersionParser)
        {
            _scriptReader = scriptReader;
            _sqlAwareMigrationMetadataReader = sqlAwareMigrationMetadataReader;
            _scriptFileNameParser = scriptFileNameParser;
            _semanticVersionParser = semanticVersionParser;
        }

        public DeployOnceMigration LoadMigrationFromDisk(string filePath, ProjectFileSystemInfo projectFileSystemInfo, string baselineFolderPath)
        {
            var migrationBuilder = DeployOnceMigration.CreateBuilder();
            migrationBuilder.SetFile(new FileInfo(filePath));

            // Same relative-name rule as the DeployChanges loader:
            // "C:\proj\Migrations\1.0.0\a.sql" under project "C:\proj" becomes
            // "Migrations\1.0.0\a.sql".
            var displayName = filePath.Replace(projectFileSystemInfo.ProjectFolderPath, string.Empty).TrimStart(Path.DirectorySeparatorChar);
            migrationBuilder.SetDisplayName(displayName);

            Log.Debug($"Loading DeployOnce migration: {displayName}");

            var settings = projectFileSystemInfo.DatabaseProjectSettings;

            try
            {
                // Checked before any reading, so a badly named file fails without its contents
                // being touched.
                ConfirmFileNameValid(filePath);

                var scriptContents = _scriptReader.ReadScriptAndHandleInlineDependencies(filePath, projectFileSystemInfo,
                    fileText =>
                    {
                        // Unlike the DeployChanges loader, no id is generated here: the metadata
                        // must already contain a valid id.
                        var migrationMetadata = _sqlAwareMigrationMetadataReader.ReadFirstMigrationMetadataContainingValidId(fileText, settings);
                        migrationBuilder.SetMetadata(migrationMetadata);
                        return migrationMetadata;
                    });

                migrationBuilder.SetContents(scriptContents);

                var semanticVersion = GetVersion(filePath, settings);
                migrationBuilder.SetVersion(semanticVersion);

                // A null baseline folder means no baseline, and the comparison is skipped. The
                // comparison uses the file's directory, not the file path.
                var isBaseline = baselineFolderPath != null && CompareFolderPathAgainstBaselinePath(Path.GetDirectoryName(filePath), baselineFolderPath);
                migrationBuilder.SetBaseline(isBaseline);
            }
            catch (MigrationMetadataNoValidIdException ex)
            {
                throw new MigrationMetadataNoValidIdFileException($"Error encountered while loading migration '{displayName}': {ex.Message}", ex, filePath);
            }
            catch (VersioningEngineException ex)
            {
                throw new FileException($"Error encountered while loading migration '{displayName}': {ex.Message}", ex, filePath);
            }

            return migrationBuilder.Build();
        }

        static bool CompareFolderPathAgainstBaselinePath(string folderPath, string baselineFolderPath)
        {
            // Both paths are split on the platform separator only, and the segments are compared
            // one by one.
            var folders = folderPath.Split(Path.DirectorySeparatorChar);
            var baselineFolders = baselineFolderPath.Split(Path.DirectorySeparatorChar);

            // baseline folders should be an exact match for the first baselineFolders.Length folders in the migration path 
            // e.g. baselinePath = "C:\folder\migrations\4.1.1", migrationpath = "C:\folder\migrations\4.1.1\subfolder\4.1.2.sql" - matches
            var matchingFolders = folders
                .SkipWhile((s, i) => i < baselineFolders.Length && string.Equals(s, baselineFolders[i], StringComparison.OrdinalIgnoreCase));

            // SkipWhile drops leading segments that match the baseline. All of them match only
            // when exactly folders.Length - baselineFolders.Length remain. For example, folder
            // "C:\m\4.1.1\sub" (4 segments) against baseline "C:\m\4.1.1" (3 segments) skips 3 and
            // leaves 1, so the result is true. Folder "C:\m\4.1.2" stops skipping at index 2 and
            // leaves 1 against an expected 0, so the result is false. A folder shorter than the
            // baseline leaves 0 against a negative number, so the result is false.
            return matchingFolders.Count() == (folders.Length - baselineFolders.Length);
        }

        void ConfirmFileNameValid(string filePath)
        {
            var fileName = Path.GetFileName(filePath);

            if (_scriptFileNameParser.IsValidFileName(fileName))
            {
                return;
            }

            // The resource format string receives the bare file name, while the exception also
            // carries the full path.
            throw new FileException(string.Format(Resources.InvalidMigrationFilenameError, fileName), filePath);
        }

        SemanticVersion GetVersion(string filePath, DatabaseProjectSettings databaseProjectSettings)
        {
            // Under any other versioning strategy the migration has no version, and null is passed
            // to the builder.
            if (databaseProjectSettings.MigrationVersioningStrategy != MigrationVersioningStrategy.SemanticVersioning)
            {
                return null;
            }

            // Only the immediate parent folder name is parsed. For example,
            // ".../Migrations/1.2.0/001.sql" yields "1.2.0"; any deeper nesting puts a different
            // name there.
            var folderName = Path.GetFileName(Path.GetDirectoryName(filePath));
            var semanticVersion = _semanticVersionParser.Parse(folderName);
            return semanticVersion;
        }
    }
}

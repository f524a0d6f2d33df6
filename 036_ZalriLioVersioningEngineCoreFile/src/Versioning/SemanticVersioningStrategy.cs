/*
 * Answers version questions for semantic versioning by combining three helpers. The folder
 * retriever lists version folders in order, the parser turns folder names into versions, and the
 * assembly reader supplies the project version. The baseline and last versions are the two ends of
 * that ordered list, and the project version is compared with the last one. Each call rescans the
 * file system, so logging and the ahead check read the folders and AssemblyInfo.cs again instead
 * of reusing earlier results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Versioning
{
    /// <summary>
    /// Migrations are versioned by the semantic version folders they sit in; the project version
    /// comes from the project's assembly information.
    /// </summary>
    internal sealed class SemanticVersioningStrategy : IMigrationVersioningStrategy
    {
        private readonly ISemanticVersionFolderRetriever _semanticVersionFolderRetriever;
        private readonly ISemanticVersionParser _semanticVersionParser;
        private readonly IAssemblyVersionReader _assemblyVersionReader;

        public SemanticVersioningStrategy(ISemanticVersionFolderRetriever semanticVersionFolderRetriever,
            ISemanticVersionParser semanticVersionParser, IAssemblyVersionReader assemblyVersionReader)
        {
            _semanticVersionFolderRetriever = semanticVersionFolderRetriever;
            _semanticVersionParser = semanticVersionParser;
            _assemblyVersionReader = assemblyVersionReader;
        }

        public MigrationVersioningStrategy StrategyType { get; } = MigrationVersioningStrategy.SemanticVersioning;

        /// <summary>
        /// The lowest version folder, or null when there is none.
        /// </summary>
        public IMigrationVersion GetBaselineVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Example: folders 1.0.0, 1.2.0-beta and 1.2.0 give 1.0.0 here and 1.2.0 as the last
            // version, since a pre-release sorts before its release.
            return ParseFolderVersion(_semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo).FirstOrDefault());
        }

        /// <summary>
        /// The highest version folder, or null when there is none.
        /// </summary>
        public IMigrationVersion GetLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return ParseFolderVersion(_semanticVersionFolderRetriever.GetSemanticVersionFolderPathsInVersionOrder(projectFileSystemInfo).LastOrDefault());
        }

        public IMigrationVersion GetDefaultVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Reads Properties\AssemblyInfo.cs under the project folder and returns null when the
            // file or its attribute is missing. This version never carries a pre-release label.
            return _assemblyVersionReader.GetVersionFromAssemblyInfo(projectFileSystemInfo.ProjectFolderPath);
        }

        public bool IsProjectVersionAheadOfLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var projectVersion = (SemanticVersion)GetDefaultVersion(projectFileSystemInfo);
            // A missing project version gives false. With no version folders the last version is
            // null, and any version compares above null, so the project then counts as ahead.
            return projectVersion != null && projectVersion.CompareTo((SemanticVersion)GetLastMigrationVersion(projectFileSystemInfo)) > 0;
        }

        /// <summary>
        /// Every migration must sit in a folder named with a semantic version.
        /// </summary>
        public void ValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> migrationScripts)
        {
            // Only the name of the folder directly holding each script is tested, so a script in
            // 1.0.0\Tables fails while one in Archive\1.0.0 passes. The first failing script stops
            // the check, and the exception is thrown with the script's path.
            var unversionedMigration = migrationScripts.FirstOrDefault(x => !_semanticVersionParser.IsValidSemanticVersion(Path.GetFileName(Path.GetDirectoryName(x))));
            if (unversionedMigration != null)
            {
                throw new FileException($"The folder '{Path.GetFileName(Path.GetDirectoryName(unversionedMigration))}' of this migration is not named with a semantic version in the [major].[minor].[patch] format, eg. 1.1.1 or 1.2.0-MyVersion.", unversionedMigration);
            }
        }

        public void LogVersioningInformation(ProjectFileSystemInfo projectFileSystemInfo, Action<string> log)
        {
            // A missing version is printed as "(none)" instead of an empty value.
            log($"Project version: {GetDefaultVersion(projectFileSystemInfo)?.ToString() ?? "(none)"}");
            log($"Last migration version: {GetLastMigrationVersion(projectFileSystemInfo)?.ToString() ?? "(none)"}");
        }

        private SemanticVersion ParseFolderVersion(string folderPath)
        {
            // A null path, which comes from an empty folder list, gives a null version.
            return folderPath == null ? null : _semanticVersionParser.Parse(Path.GetFileName(folderPath));
        }
    }
}

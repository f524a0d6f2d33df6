using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using System;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Versioning
{
    public interface IMigrationVersioningStrategy
    {
        MigrationVersioningStrategy StrategyType { get; }

        /// <summary>
        /// Returns the version of the baseline migrations.
        /// </summary>
        IMigrationVersion GetBaselineVersion(ProjectFileSystemInfo projectFileSystemInfo);

        IMigrationVersion GetLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo);

        IMigrationVersion GetDefaultVersion(ProjectFileSystemInfo projectFileSystemInfo);

        /// <summary>
        /// Indicates whether the project version is ahead of the latest migration.
        /// </summary>
        /// <remarks>
        /// This is only relevant for projects using a versioning strategy.
        /// </remarks>
        bool IsProjectVersionAheadOfLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo);

        /// <summary>
        /// Validates the migration script paths against this strategy's rules.
        /// </summary>
        void ValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> migrationScripts);

        /// <summary>
        /// Logging goes through a delegate the caller supplies, so the strategy has no logger of
        /// its own.
        /// </summary>
        void LogVersioningInformation(ProjectFileSystemInfo projectFileSystemInfo, Action<string> log);
    }
}

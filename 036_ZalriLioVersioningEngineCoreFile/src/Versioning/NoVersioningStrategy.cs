/*
 * Implements IMigrationVersioningStrategy for the None setting, which
 * MigrationVersioningStrategyFactory selects by StrategyType. Each member gives a fixed answer
 * without touching the file system, so ProjectFileSystemInfo is never read.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Versioning
{
    /// <summary>
    /// Migrations carry no version: every version is null and there is nothing to validate or log.
    /// </summary>
    internal sealed class NoVersioningStrategy : IMigrationVersioningStrategy
    {
        public MigrationVersioningStrategy StrategyType { get; } = MigrationVersioningStrategy.None;

        public IMigrationVersion GetBaselineVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return null;
        }

        public IMigrationVersion GetLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return null;
        }

        public IMigrationVersion GetDefaultVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return null;
        }

        public bool IsProjectVersionAheadOfLastMigrationVersion(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Always false: with no versions, the project can never be ahead of the last
            // migration.
            return false;
        }

        /// <summary>
        /// Accepts any script list, even scripts in unversioned folders, and never enumerates it.
        /// </summary>
        public void ValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> migrationScripts)
        {
        }

        /// <summary>
        /// log is never called.
        /// </summary>
        public void LogVersioningInformation(ProjectFileSystemInfo projectFileSystemInfo, Action<string> log)
        {
        }
    }
}

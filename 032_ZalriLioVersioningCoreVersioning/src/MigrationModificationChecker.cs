/*
 * Reports a logged migration as modified when its current checksum differs from the logged one,
 * ignoring case; with no log entry it reports unmodified.
 */
using System;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class MigrationModificationChecker : IMigrationModificationChecker
    {
        public bool HasBeenModifiedSinceDeployment(IMigration migration, MigrationLog appliedMigr)
        {
            return null != appliedMigr && !migration.Contents.Checksum.Equals(appliedMigr.ScriptChecksum, StringComparison.OrdinalIgnoreCase);
        }
    }
}

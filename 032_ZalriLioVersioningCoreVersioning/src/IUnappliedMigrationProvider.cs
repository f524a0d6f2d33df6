/*
 * Declares the deployment kinds and the contract that lists migrations not yet applied to a target
 * database. The same call also reports which kind of build the target needs.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    /// <summary>
    /// Kind of deployment needed for the target; None means no build is required.
    /// </summary>
    public enum DeployType
    {
        CreateNewDatabase,
        BaselineExistingDatabase,
        DropAndRebuild,
        DropAndRebuildForDbChanges,
        BuildOnly,
        None
    }

    public interface IUnappliedMigrationProvider
    {
        /// <summary>
        /// Takes the baseline and the current log creation state, returns the unapplied migrations,
        /// and reports the required deployment kind through an out parameter.
        /// </summary>
        IList<IMigration> GetUnappliedMigrations(
            Scripts scripts,
            DatabaseConnectionInfo connection,
            DatabaseProjectSettings databaseProjectSettings,
            IEnumerable<IMigration> baseline,
            MigrationLogCreationState migrationLogCreationState,
            out DeployType buildTypeRequired
            );
    }
}

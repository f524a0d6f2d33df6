/*
 * Contract for reading the migration log table and relating its rows to project migrations. The
 * members fall into two groups. Some take a connection and query the database directly. Others
 * filter an already loaded set of log rows in memory. Loading the rows once with
 * GetAppliedMigrations and passing them to the in-memory methods avoids repeated queries. Results
 * are keyed or matched by migration, with versions returned per Guid.
 */
using System;
using System.Collections.Generic;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface IMigrationLogHelpers
    {
        /// <summary>
        /// Reads every log row from the migration log table in the given schema.
        /// </summary>
        IEnumerable<MigrationLog> GetAppliedMigrations(
            DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName
            );

        /// <summary>
        /// Looks up the log row for one deploy-once migration, using the settings to locate the
        /// log.
        /// </summary>
        MigrationLog GetAppliedDeployOnceMigration(
            DeployOnceMigration deployOnceMigration,
            DatabaseConnectionInfo targetConn,
            DatabaseProjectSettings databaseProjectSettings
            );

        MigrationLog GetAppliedDeployChangesMigration(
            DeployChangesMigration deployChangesMigration,
            DatabaseConnectionInfo targetConn,
            DatabaseProjectSettings databaseProjectSettings
            );


        /// <summary>
        /// Pure in-memory filter that keeps the deploy-once migrations whose rows appear among the
        /// supplied applied logs; it takes no connection.
        /// </summary>
        IList<DeployOnceMigration> GetAppliedDeployOnceMigrations(
            IEnumerable<DeployOnceMigration> deployOnceMigrations,
            IEnumerable<MigrationLog> appliedDbMigrations
            );

        IList<DeployChangesMigration> GetAppliedDeployChangesMigrations(
            IEnumerable<DeployChangesMigration> deployChangesMigrations,
            IEnumerable<MigrationLog> appliedDbMigrations
            );

        /// <summary>
        /// The two flags are read from a single log row, so one row can be checked for having been
        /// imported as well as for having been deployed.
        /// </summary>
        bool WasMigrationImported(MigrationLog appliedMigr);
        bool WasMigrationDeployed(MigrationLog appliedMigr);

        /// <summary>
        /// Maps each migration id to a version string for the given project and target.
        /// </summary>
        IDictionary<Guid, string> GetMigrationVersions(
            IDatabaseProject databaseProject,
            DatabaseConnectionInfo targetConn
            );

        IList<DeployOnceMigration> GetModifiedDeployOnceMigrations(
            IDatabaseProject databaseProject,
            DatabaseConnectionInfo targetConn
            );
    }
}

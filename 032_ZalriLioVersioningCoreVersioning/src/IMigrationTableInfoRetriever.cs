/*
 * Contract for low-level queries against the migration log table and the target database's
 * objects. These answers let other services decide how to deploy. The log creation state is worked
 * out from DoesMigrationTableExist and IsMigrationLogEmpty, called in that order. The date methods
 * return nullable values, so callers must handle the case where no date comes back.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    public interface IMigrationTableInfoRetriever
    {
        bool DoesMigrationTableExist(
            DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName
            );

        /// <summary>
        /// Separate from existence: a table can exist yet still need upgrading.
        /// </summary>
        bool DoesMigrationTableRequireUpgrade(
            DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName);

        DateTime? GetLastDeployedMigrationDate(
            DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName
            );

        /// <summary>
        /// Takes a nullable change date, so it must also answer when no latest date is known.
        /// </summary>
        bool IsChangesetStale(
            DatabaseConnectionInfo connProperties,
            DateTime? latestChangeDate
            );

        DateTime? GetLastObjectModifiedDate(
            DatabaseConnectionInfo connProperties
            );

        /// <summary>
        /// Checks the database as a whole, apart from the migration log.
        /// </summary>
        bool HasAtLeastOneUserObject(
            DatabaseConnectionInfo connProperties
            );

        bool IsMigrationLogEmpty(
            DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName
            );
    }
}

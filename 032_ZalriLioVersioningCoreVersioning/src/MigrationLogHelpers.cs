/*
 * Reads the migration log table of a target database and matches its entries against project
 * scripts. GetAppliedMigrations is the single reader: it checks that the table exists, then
 * streams the latest row per migration id. The per-migration lookups, the version map and the
 * modification scan all build on it. The set-matching methods take an already-read log, so one
 * query can serve several comparisons, as the baseline provider does.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class MigrationLogHelpers : IMigrationLogHelpers
    {
        private readonly IMigrationModificationChecker _migrationModificationChecker;
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;

        public MigrationLogHelpers(IMigrationModificationChecker migrationModificationChecker, IMigrationTableInfoRetriever migrationTableInfoRetriever)
        {
            _migrationModificationChecker = migrationModificationChecker;
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
        }

        /// <summary>
        /// Column names shared by the query text and the reader lookups, so both stay in step.
        /// </summary>
        private class Columns
        {
            public const string MigrationId = "migration_id";
            public const string ScriptChecksum = "script_checksum";
            public const string ScriptFilename = "script_filename";
            public const string CompleteDt = "complete_dt";
            public const string Deployed = "deployed";
            public const string SequenceNo = "sequence_no";
        }

        /// <summary>
        /// This is an iterator, so the existence check, connection and query run only when the
        /// result is enumerated, and they run again on each enumeration. Callers that reuse the
        /// rows call ToList.
        /// </summary>
        public IEnumerable<MigrationLog> GetAppliedMigrations(DatabaseConnectionInfo connProperties,
            string migrationLogSchemaName)
        {
            // A missing log table yields an empty sequence rather than an error, which covers a
            // database that has never been deployed to.
            if (!_migrationTableInfoRetriever.DoesMigrationTableExist(connProperties, migrationLogSchemaName)) yield break;

            using (var connection = new SqlConnection(connProperties.ConnectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();

                // The deployed column is cast to tinyint so GetByte can read it; the value is then
                // widened to short for MigrationLog.
                var columns = $"{Columns.MigrationId}, {Columns.ScriptChecksum}, {Columns.ScriptFilename}, {Columns.CompleteDt}, CAST(deployed AS tinyint) {Columns.Deployed}, {Columns.SequenceNo}";
                // ROW_NUMBER over each migration_id, newest sequence_no first, keeps exactly one
                // row per id. For example, rows for id A with sequence 3 and 7 return only the 7
                // row. The dictionaries built from this output depend on ids being unique.
                command.CommandText =
                    $"WITH currentMigrations AS\r\n" +
                    $"(\r\n" +
                    $"  SELECT {columns}, ROW_NUMBER() OVER(PARTITION BY migration_id ORDER BY sequence_no DESC) AS RowNumber\r\n" +
                    $"  FROM [{SqlEscaping.Identifier(migrationLogSchemaName)}].[__MigrationLog]\r\n" +
                    $")\r\n" +
                    $"SELECT {columns}\r\n" +
                    $"FROM currentMigrations\r\n" +
                    $"WHERE RowNumber = 1";

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new MigrationLog(
                            reader.GetGuid(Columns.MigrationId),
                            reader.GetString(Columns.ScriptChecksum),
                            reader.GetString(Columns.ScriptFilename),
                            reader.GetDateTime(Columns.CompleteDt),
                            reader.GetByte(Columns.Deployed),
                            reader.GetInt32(Columns.SequenceNo)
                       );
                    }
                }
            }
        }

        public MigrationLog GetAppliedDeployOnceMigration(DeployOnceMigration deployOnceMigration,
            DatabaseConnectionInfo targetConn, DatabaseProjectSettings databaseProjectSettings)
        {
            var appliedMigr = GetAppliedMigrations(targetConn, databaseProjectSettings.MigrationLogSchemaName).FirstOrDefault(x => x.MigrationID == deployOnceMigration.Metadata.Id);
            WasMigrationDeployed(appliedMigr);
            return appliedMigr;
        }

        public MigrationLog GetAppliedDeployChangesMigration(DeployChangesMigration deployChangesMigration,
            DatabaseConnectionInfo targetConn, DatabaseProjectSettings databaseProjectSettings)
        {
            // Matches only when the logged checksum equals the script's checksum, ignoring case,
            // so an edited programmable object yields null as if never applied.
            var appliedMigr = GetAppliedMigrations(targetConn, databaseProjectSettings.MigrationLogSchemaName).FirstOrDefault(x => (x.MigrationID == deployChangesMigration.Metadata.Id) && (x.ScriptChecksum.Equals(deployChangesMigration.Contents.Checksum, StringComparison.InvariantCultureIgnoreCase)));
            WasMigrationDeployed(appliedMigr);
            return appliedMigr;
        }

        public IList<DeployOnceMigration> GetAppliedDeployOnceMigrations(IEnumerable<DeployOnceMigration> deployOnceMigrations,
            IEnumerable<MigrationLog> appliedDbMigrations)
        {
            // ToDictionary throws on a repeated id; GetAppliedMigrations output has one row per
            // id.
            var migrationToChecksumMap =
                appliedDbMigrations.ToDictionary(o => o.MigrationID, o => o.ScriptChecksum.ToLowerInvariant());

            // A deploy-once migration counts as applied by its id alone, whatever its current
            // checksum.
            return deployOnceMigrations.Where(migration =>
                migrationToChecksumMap.ContainsKey(migration.Metadata.Id)).ToList();
        }

        public IList<DeployChangesMigration> GetAppliedDeployChangesMigrations(IEnumerable<DeployChangesMigration> deployChangesMigrations,
            IEnumerable<MigrationLog> appliedDbMigrations)
        {
            var matches = new List<DeployChangesMigration>();

            // Checksums are lowered on both sides, which makes the comparison case-insensitive.
            var migrationToChecksumMap =
                appliedDbMigrations.ToDictionary(o => o.MigrationID, o => o.ScriptChecksum.ToLowerInvariant());

            foreach (var migration in deployChangesMigrations)
            {
                // For example, a migration logged with checksum ABC that now carries abc matches,
                // while one now carrying abd, or one not logged at all, is skipped.
                if (!migrationToChecksumMap.TryGetValue(migration.Metadata.Id, out var actualChecksum)) continue;

                if (actualChecksum != migration.Contents.Checksum.ToLowerInvariant()) continue;

                matches.Add(migration);
            }

            return matches;
        }

        /// <summary>
        /// Check whether the migration was imported - that is, the tool was pointed at an existing database and the migration
        /// determined to already have been applied, adding to the MigrationLog.
        /// </summary>
        public bool WasMigrationImported(MigrationLog appliedMigr)
        {
            if (null == appliedMigr) return false;

            try
            {
                return appliedMigr.Deployed == 2;
            }
            catch // Migration log is in an earlier state than data migrations.
            {
                return true;
            }
        }

        /// <summary>
        /// Check whether the migration was deployed normally.
        /// </summary>
        public bool WasMigrationDeployed(MigrationLog appliedMigr)
        {
            if (null == appliedMigr) return false;

            try
            {
                return appliedMigr.Deployed == 1;
            }
            catch // Migration log is in an earlier state than data migrations.
            {
                return true;
            }
        }

        /// <summary>
        /// Maps each logged migration id to its checksum in the casing stored in the log.
        /// </summary>
        public IDictionary<Guid, string> GetMigrationVersions(IDatabaseProject databaseProject,
            DatabaseConnectionInfo targetConn)
        {
            return GetAppliedMigrations(targetConn, databaseProject.Settings.MigrationLogSchemaName).ToDictionary(o => o.MigrationID, o => o.ScriptChecksum);
        }

        public IList<DeployOnceMigration> GetModifiedDeployOnceMigrations(IDatabaseProject databaseProject,
            DatabaseConnectionInfo targetConn)
        {
            var modifiedMigrations = new List<DeployOnceMigration>();

            var appliedMigrations =
                GetAppliedMigrations(targetConn, databaseProject.Settings.MigrationLogSchemaName).ToList();

            // Only migrations with a log entry are considered, so unlogged ones are never reported
            // as modified. Each lookup scans the applied list, so the cost grows with scripts
            // times log rows.
            foreach (var migr in databaseProject.Scripts.Migrations)
            {
                var appliedMigr = appliedMigrations.FirstOrDefault(x => x.MigrationID == migr.Metadata.Id);
                if (appliedMigr != null && _migrationModificationChecker.HasBeenModifiedSinceDeployment(migr, appliedMigr))
                {
                    modifiedMigrations.Add(migr);
                }
            }

            return modifiedMigrations;
        }
    }
}

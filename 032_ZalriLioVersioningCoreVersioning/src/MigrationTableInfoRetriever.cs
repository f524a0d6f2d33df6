/*
 * Inspects the migration log objects on a target database: whether the __MigrationLog table
 * exists, whether its layout is current, when it last recorded a deployment, and whether other
 * user objects changed after a given time. Existence checks go through the object existence
 * checker, and the rest are scalar queries through the SQL executor. Several readers check for the
 * table first and return null or true in its absence.
 */
using System;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.SqlExecution;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class MigrationTableInfoRetriever : IMigrationTableInfoRetriever
    {
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly ISqlExecutor _sqlExecutor;
        private readonly IDatabaseObjectExistenceChecker _databaseObjectExistenceChecker;

        public MigrationTableInfoRetriever(IDatabaseObjectExistenceChecker databaseObjectExistenceChecker,
            IDatabaseExistenceChecker databaseExistenceChecker,
            ISqlExecutor sqlExecutor)
        {
            _databaseObjectExistenceChecker = databaseObjectExistenceChecker;
            _databaseExistenceChecker = databaseExistenceChecker;
            _sqlExecutor = sqlExecutor;
        }

        /// <summary>
        /// Check if the migration log is present in the database
        /// </summary>
        public bool DoesMigrationTableExist(DatabaseConnectionInfo connProperties, string migrationLogSchemaName)
        {
            return _databaseObjectExistenceChecker.DoesTableExist(connProperties, migrationLogSchemaName, "__MigrationLog");
        }

        /// <summary>
        /// Check whether the migration table in the target database contains all necessary columns, i.e. if the target
        /// schema state is behind the source state.
        /// </summary>
        public bool DoesMigrationTableRequireUpgrade(DatabaseConnectionInfo connProperties, string migrationLogSchemaName)
        {
            // Checks run from the coarsest to the finest and stop at the first missing piece. A
            // missing table, which also covers a missing database, counts as needing upgrade.
            if (!DoesMigrationTableExist(connProperties, migrationLogSchemaName))
                return true;

            // View absent? Old table format.
            if (!DoesMigrationViewExist(connProperties, migrationLogSchemaName))
                return true;

            // Early migration table format.
            if (!DoesColumnExist(connProperties, migrationLogSchemaName, "__MigrationLog", "version"))
                return true;

            // Early migration table format.
            if (!DoesColumnExist(connProperties, migrationLogSchemaName, "__MigrationLog", "sequence_no"))
                return true;

            // The table, the __MigrationLogCurrent view and the version and sequence_no columns
            // all exist, so the layout is current.
            return false;
        }

        public DateTime? GetLastDeployedMigrationDate(DatabaseConnectionInfo connProperties, string migrationLogSchemaName)
        {
            if (!DoesMigrationTableExist(connProperties, migrationLogSchemaName))
                return null;

            // max over an empty table returns NULL, which arrives as DBNull and is mapped to null
            // below.
            var sqlQuery =
                $"select max(complete_dt)\r\nfrom [{SqlEscaping.Identifier(migrationLogSchemaName)}].[__MigrationLog]";

            var result = _sqlExecutor.ExecuteScalarReturnObject("LastObjectModifiedDate", sqlQuery, connProperties.ConnectionString);
            if (result != DBNull.Value)
                return (DateTime?)result;

            return null;
        }

        public bool IsChangesetStale(DatabaseConnectionInfo connProperties, DateTime? latestChangeDate)
        {
            // Returns true only when some user object was modified strictly after
            // latestChangeDate; an unknown date on either side counts as not stale. For example,
            // an object modified five minutes after the changeset time makes it stale.
            if (!latestChangeDate.HasValue) return false;

            var latestObjectChangeDate = GetLastObjectModifiedDate(connProperties);
            if (!latestObjectChangeDate.HasValue) return false;

            return latestObjectChangeDate > latestChangeDate;
        }

        public DateTime? GetLastObjectModifiedDate(DatabaseConnectionInfo connProperties)
        {
            var dbExists = _databaseExistenceChecker.DatabaseExists(connProperties);

            // Shouldn't happen, but check just in case
            if (!dbExists)
                return null;

            // System objects and the migration log's own table, key, default and view are
            // excluded, so writing a log entry does not by itself make the changeset look stale.
            var sqlQuery =
                "select max(modify_date)\r\nfrom sys.objects" +
                "\r\nwhere is_ms_shipped = 0 and name not in ('PK___MigrationLog','__MigrationLog','DF___MigrationLog_deployed','__MigrationLogCurrent')";

            var result = _sqlExecutor.ExecuteScalarReturnObject("LastObjectModifiedDate", sqlQuery, connProperties.ConnectionString);
            if (result != DBNull.Value)
                return (DateTime?)result;

            return null;
        }

        public bool HasAtLeastOneUserObject(DatabaseConnectionInfo connProperties)
        {
            // Objects whose names contain __MigrationLog or __SchemaSnapshot belong to the tool
            // and are not counted as user objects.
            var compareQuery =
                "IF (EXISTS (SELECT *\r\n" +
                "            FROM   sys.objects AS o\r\n" +
                "            WHERE  o.is_ms_shipped = 0\r\n" +
                "                   AND NOT (o.name LIKE '%__MigrationLog%' OR o.name LIKE '%__SchemaSnapshot%')))\r\n" +
                "\t SELECT 1\r\n" +
                "\t ELSE\r\n" +
                "\t SELECT 0;";

            return _sqlExecutor.ExecuteScalarReturnBool("HasAtLeastOneUserObject", compareQuery, connProperties.ConnectionString);
        }

        public bool IsMigrationLogEmpty(DatabaseConnectionInfo connProperties, string migrationLogSchemaName)
        {
            // This method does not check for the table, so callers must confirm the log exists
            // first or the query fails.
            var isLogEmptyQuery =
                $"IF ((SELECT count(*)\r\n     FROM   [{SqlEscaping.Identifier(migrationLogSchemaName)}].[__MigrationLog]) = 0)\r\n     SELECT 1\r\n     ELSE\r\n     SELECT 0;";

            return _sqlExecutor.ExecuteScalarReturnBool("IsMigrationLogEmpty", isLogEmptyQuery, connProperties.ConnectionString);
        }

        private bool DoesColumnExist(DatabaseConnectionInfo connProperties, string schemaName,
            string tableName, string columnName)
        {
            // OBJECT_ID gives NULL for an unknown table, so a missing table also yields a count of
            // 0 and false.
            var objectExistsSql = $"SELECT COUNT(*) FROM sys.columns WHERE [name]=N'{SqlEscaping.Literal(columnName)}' AND [object_id]=OBJECT_ID(N'[{SqlEscaping.IdentifierInLiteral(schemaName)}].[{SqlEscaping.IdentifierInLiteral(tableName)}]')";

            return _sqlExecutor.ExecuteScalarReturnInt32("ColumnExistsCheck", objectExistsSql, connProperties.ConnectionString) != 0;
        }

        private bool DoesMigrationViewExist(DatabaseConnectionInfo connProperties, string schemaName)
        {
            return _databaseObjectExistenceChecker.DoesViewExist(connProperties, schemaName, "__MigrationLogCurrent");
        }
    }
}

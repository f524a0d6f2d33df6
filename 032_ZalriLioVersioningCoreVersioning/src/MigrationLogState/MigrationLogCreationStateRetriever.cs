/*
 * Classifies a target database's migration log as having no database, no table, an empty table or
 * a populated table. It first asks the connection strategy whether the database exists. Only after
 * that does it query the migration table, through the table info retriever, for existence and then
 * for emptiness. Each check depends on the one before it, so the order keeps queries from running
 * against a database or table that is not there.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal sealed class MigrationLogCreationStateRetriever : IMigrationLogCreationStateRetriever
    {
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;

        public MigrationLogCreationStateRetriever(
             IMigrationTableInfoRetriever migrationTableInfoRetriever )
        {
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
        }

        public MigrationLogCreationState GetMigrationLogCreationState(
            IDatabaseConnectionStrategy databaseConnectionStrategy,
            DatabaseProjectSettings databaseProjectSettings
            )
        {
            // Checked first because the later table queries need a database to connect to.
            if (!databaseConnectionStrategy.DatabaseExists)
            {
                return MigrationLogCreationState.NoDatabase;
            }

            var databaseConnectionInfo = databaseConnectionStrategy.DatabaseConnectionInfo;
            var migrationLogSchemaName = databaseProjectSettings.MigrationLogSchemaName;

            // Looks up the table in the schema named by the project settings, so a log kept in a
            // different schema reports NoTable.
            if (!_migrationTableInfoRetriever.DoesMigrationTableExist(
                databaseConnectionInfo, migrationLogSchemaName))
            {
                return MigrationLogCreationState.NoTable;
            }

            // Runs only once the table is known to exist; a table with any row counts as
            // PopulatedTable.
            return _migrationTableInfoRetriever.IsMigrationLogEmpty( databaseConnectionInfo, migrationLogSchemaName ) ? 
                MigrationLogCreationState.EmptyTable : MigrationLogCreationState.PopulatedTable;
        }
        
    }
}

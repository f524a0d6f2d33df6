/*
 * Checks whether a table named __SchemaSnapshot exists in the given schema by passing the
 * connection and schema to the injected existence checker.
 */
namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    using Connections;

    internal sealed class SnapshotTableInfoRetriever : ISnapshotTableInfoRetriever
    {
        private readonly IDatabaseObjectExistenceChecker _databaseObjectExistenceChecker;

        public SnapshotTableInfoRetriever(IDatabaseObjectExistenceChecker databaseObjectExistenceChecker)
        {
            _databaseObjectExistenceChecker = databaseObjectExistenceChecker;
        }

        public bool DoesSnapshotTableExist(DatabaseConnectionInfo connProperties, string schemaName)
        {
            // The table name is fixed, so only the schema differs between calls.
            return _databaseObjectExistenceChecker.DoesTableExist(connProperties, schemaName, "__SchemaSnapshot");
        }
    }
}

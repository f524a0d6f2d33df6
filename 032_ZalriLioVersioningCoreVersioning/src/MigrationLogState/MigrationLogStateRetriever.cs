/*
 * Captures the migration log of a database as a JSON string and later checks a database against
 * such a string. GetState reads the applied log rows for a connection string and schema and
 * serializes them. HasStateChanged reads the rows again, deserializes a previously saved string
 * and passes both to the comparer. The intended order is GetState first, keeping its string, then
 * HasStateChanged with that string. Both methods build connection info the same way, with the
 * database taken from the connection string's initial catalog.
 */
using System.Data.SqlClient;
using System.Linq;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    internal class MigrationLogStateRetriever : IMigrationLogStateRetriever
    {
        private readonly IMigrationLogHelpers _migrationLogHelpers;
        private readonly IMigrationLogStateComparer _migrationLogStateComparer;
        private readonly IMigrationLogSerializer _migrationLogSerializer;
        private readonly IDatabaseConnectionInfoFactory _databaseConnectionInfoFactory;

        public MigrationLogStateRetriever(
             IMigrationLogHelpers migrationLogHelpers,
             IMigrationLogStateComparer migrationLogStateComparer,
             IMigrationLogSerializer migrationLogSerializer,
             IDatabaseConnectionInfoFactory databaseConnectionInfoFactory
            )
        {
            _migrationLogHelpers = migrationLogHelpers;
            _migrationLogStateComparer = migrationLogStateComparer;
            _migrationLogSerializer = migrationLogSerializer;
            _databaseConnectionInfoFactory = databaseConnectionInfoFactory;
        }

        /// <summary>
        /// A malformed connection string makes the SqlConnectionStringBuilder constructor throw
        /// before any database work is done.
        /// </summary>
        public string GetState(string connectionString, string migrationLogSchemaName)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder( connectionString );

            // The initial catalog from the connection string is passed as the database to connect
            // to.
            var databaseConnectionInfo =
                _databaseConnectionInfoFactory.GetConnectionProperties( connectionStringBuilder, connectionStringBuilder.InitialCatalog );

            var appliedMigrations = _migrationLogHelpers.GetAppliedMigrations( databaseConnectionInfo, migrationLogSchemaName );
            
            // Materialised so the serializer receives a concrete List, as its signature requires.
            var migrationLogs = appliedMigrations.ToList();

            return _migrationLogSerializer.Serialize( migrationLogs );
        }

        /// <summary>
        /// The returned result reports equality true when the live log matches the saved state;
        /// Missing lists live rows that are absent from the saved state.
        /// </summary>
        public MigrationLogStateComparisonResult HasStateChanged(string connectionString, string migrationLogSchemaName, string migrationLogState)
        {
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            var databaseConnectionInfo =
                _databaseConnectionInfoFactory.GetConnectionProperties(connectionStringBuilder, connectionStringBuilder.InitialCatalog);

            var appliedMigrations = _migrationLogHelpers.GetAppliedMigrations(databaseConnectionInfo, migrationLogSchemaName);
            var deserializedMigrationLogs = _migrationLogSerializer.Deserialize( migrationLogState );

            // Live rows are passed as actual and the saved rows as expected, and this argument
            // order decides which side fills Missing and which fills Additional.
            return _migrationLogStateComparer.AreEqual( appliedMigrations, deserializedMigrationLogs );
        }
    }
}

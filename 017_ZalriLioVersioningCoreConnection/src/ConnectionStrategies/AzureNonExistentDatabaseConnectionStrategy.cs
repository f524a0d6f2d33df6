/*
 * Describes the connection to an Azure database that does not exist yet. It reports the database
 * as absent and hosted on Azure, and returns empty file paths. The internal server name is looked
 * up through the injected retriever.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class AzureNonExistentDatabaseConnectionStrategy : IDatabaseConnectionStrategy
    {
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;

        public AzureNonExistentDatabaseConnectionStrategy(DatabaseConnectionInfo databaseConnectionInfo,
            IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseServerInformationRetriever = databaseServerInformationRetriever;
            DatabaseConnectionInfo = databaseConnectionInfo;
        }

        public DatabaseConnectionInfo DatabaseConnectionInfo { get; }

        public bool DatabaseExists => false;

        public bool IsAzure => true;

        public DatabasePaths GetDatabasePaths()
        {
            // All three paths are empty strings, the same as for an existing Azure database.
            return new DatabasePaths(string.Empty, string.Empty, string.Empty);
        }

        public string GetInternalServerName()
        {
            // Passes the connection string without its initial catalog, since the database this
            // strategy describes is reported as absent.
            return _databaseServerInformationRetriever.RetrieveInternalServerName(DatabaseConnectionInfo.ConnectionStringNoInitCatalog);
        }
    }
}

/*
 * Describes the connection to an Azure database that already exists. It reports the database as
 * present and hosted on Azure, and returns empty file paths. The internal server name comes from
 * the injected retriever, which is given the full connection string.
 */
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class AzureExistentDatabaseConnectionStrategy : IDatabaseConnectionStrategy
    {
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;

        public AzureExistentDatabaseConnectionStrategy(DatabaseConnectionInfo databaseConnectionInfo,
            IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseServerInformationRetriever = databaseServerInformationRetriever;
            DatabaseConnectionInfo = databaseConnectionInfo;
        }

        public DatabaseConnectionInfo DatabaseConnectionInfo { get; }

        public bool DatabaseExists => true;

        public bool IsAzure => true;

        public DatabasePaths GetDatabasePaths()
        {
            // All three paths are empty strings, so callers get no file locations for an Azure
            // database.
            return new DatabasePaths(string.Empty, string.Empty, string.Empty);
        }

        public string GetInternalServerName()
        {
            // Uses the connection string with its catalog. The strategy for a missing database
            // passes the no-catalog string instead.
            return _databaseServerInformationRetriever.RetrieveInternalServerName(DatabaseConnectionInfo.ConnectionString);
        }
    }
}

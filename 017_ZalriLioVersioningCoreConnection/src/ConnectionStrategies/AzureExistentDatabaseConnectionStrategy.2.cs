/*
 * Represents an Azure database already known to exist: DatabaseExists and IsAzure are both fixed
 * true, and the instance keeps the connection info it was built with.
 */
using System.Data.SqlClient;
using JetBrains.Annotations;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class AzureExistentDatabaseConnectionStrategy : IDatabaseConnectionStrategy
    {
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;
        public DatabaseConnectionInfo DatabaseConnectionInfo { get; }
        public bool DatabaseExists => true;
        public bool IsAzure => true;

        public AzureExistentDatabaseConnectionStrategy([NotNull] DatabaseConnectionInfo databaseConnectionInfo, 
            [NotNull] IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseServerInformationRetriever = databaseServerInformationRetriever;

            DatabaseConnectionInfo = databaseConnectionInfo;
        }

        /// <summary>
        /// Returns DatabasePaths.EmptyPaths without any lookup, unlike the on-premises strategies,
        /// which ask IDatabaseFileInfoRetriever.
        /// </summary>
        public DatabasePaths GetDatabasePaths() => DatabasePaths.EmptyPaths;

        public string GetInternalServerName()
        {
            // Passes the full connection string, initial catalog included, because this strategy
            // is only built for a database that exists.
            return _databaseServerInformationRetriever.RetrieveInternalServerName(DatabaseConnectionInfo.ConnectionString);
        }
    }
}

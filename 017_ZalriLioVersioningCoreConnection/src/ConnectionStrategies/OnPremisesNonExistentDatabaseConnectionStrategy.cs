/*
 * Describes a database that does not exist yet on a non-Azure server: DatabaseExists and IsAzure
 * are both fixed false. Each lookup forwards ConnectionStringNoInitCatalog to the injected
 * retrievers, since the named database is missing.
 */
using JetBrains.Annotations;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class OnPremisesNonExistentDatabaseConnectionStrategy : IDatabaseConnectionStrategy
    {
        private readonly IDatabaseFileInfoRetriever _databaseFileInfoRetriever;
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;
        public DatabaseConnectionInfo DatabaseConnectionInfo { get; }
        public bool DatabaseExists => false;
        public bool IsAzure => false;
        
        public OnPremisesNonExistentDatabaseConnectionStrategy([NotNull] DatabaseConnectionInfo databaseConnectionInfo, 
            [NotNull] IDatabaseFileInfoRetriever databaseFileInfoRetriever, 
            IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseFileInfoRetriever = databaseFileInfoRetriever;
            _databaseServerInformationRetriever = databaseServerInformationRetriever;

            DatabaseConnectionInfo = databaseConnectionInfo;
        }

        public DatabasePaths GetDatabasePaths()
        {
            // File paths are requested with a server-level connection string, because the full
            // ConnectionString would name the missing database.
            return _databaseFileInfoRetriever.GetDatabasePaths(DatabaseConnectionInfo.ConnectionStringNoInitCatalog);
        }

        public string GetInternalServerName()
        {
            // Uses the same catalog-free string as GetDatabasePaths, so both lookups reach the
            // server in the same way.
            return _databaseServerInformationRetriever.RetrieveInternalServerName(DatabaseConnectionInfo.ConnectionStringNoInitCatalog);
        }
    }
}

/*
 * Describes an existing database on a non-Azure server: DatabaseExists is fixed true and IsAzure
 * false. Both lookups forward the full connection string, initial catalog included, to the
 * injected retrievers. As a result, the file paths and the server name are requested for the named
 * database itself.
 */
using System.Data.SqlClient;
using JetBrains.Annotations;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class OnPremisesExistentDatabaseConnectionStrategy : IDatabaseConnectionStrategy
    {
        private readonly IDatabaseFileInfoRetriever _databaseFileInfoRetriever;
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;
        public DatabaseConnectionInfo DatabaseConnectionInfo { get; }
        public bool DatabaseExists => true;
        public bool IsAzure => false;
        
        public OnPremisesExistentDatabaseConnectionStrategy([NotNull] DatabaseConnectionInfo databaseConnectionInfo, 
            [NotNull] IDatabaseFileInfoRetriever databaseFileInfoRetriever, 
            IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseFileInfoRetriever = databaseFileInfoRetriever;
            _databaseServerInformationRetriever = databaseServerInformationRetriever;

            DatabaseConnectionInfo = databaseConnectionInfo;
        }
        
        public DatabasePaths GetDatabasePaths()
        {
            // Unlike the non-existent variant, the initial catalog is kept here, so the retriever
            // receives a string that names this database.
            return _databaseFileInfoRetriever.GetDatabasePaths(DatabaseConnectionInfo.ConnectionString);
        }

        public string GetInternalServerName()
        {
            return _databaseServerInformationRetriever.RetrieveInternalServerName(DatabaseConnectionInfo.ConnectionString);
        }
    }
}

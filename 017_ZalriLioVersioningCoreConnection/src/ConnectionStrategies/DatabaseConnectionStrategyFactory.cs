/*
 * Chooses the connection strategy for a target database by asking the injected checkers whether it
 * exists and whether it is hosted on Azure. Create checks existence first and then Azure hosting.
 * Existing databases go through CreateExistent, while missing ones are tested for Azure without an
 * initial catalog. The four injected services are held for the factory's lifetime and handed to
 * each strategy it builds, so all those strategies share them.
 */
using JetBrains.Annotations;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.DatabaseIdentification;

namespace ZalriLio.Versioning.Core.Connections.ConnectionStrategies
{
    internal sealed class DatabaseConnectionStrategyFactory : IDatabaseConnectionStrategyFactory
    {
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly IAzureDatabaseChecker _azureDatabaseChecker;
        private readonly IDatabaseFileInfoRetriever _databaseFileInfoRetriever;
        private readonly IDatabaseServerInformationRetriever _databaseServerInformationRetriever;

        public DatabaseConnectionStrategyFactory(
            [NotNull] IDatabaseExistenceChecker databaseExistenceChecker, 
            [NotNull] IAzureDatabaseChecker azureDatabaseChecker, 
            [NotNull] IDatabaseFileInfoRetriever databaseFileInfoRetriever,
            [NotNull] IDatabaseServerInformationRetriever databaseServerInformationRetriever)
        {
            _databaseExistenceChecker = databaseExistenceChecker;
            _azureDatabaseChecker = azureDatabaseChecker;
            _databaseFileInfoRetriever = databaseFileInfoRetriever;
            _databaseServerInformationRetriever = databaseServerInformationRetriever;
        }

        public IDatabaseConnectionStrategy Create(DatabaseConnectionInfo databaseConnectionInfo)
        {
            // Existence is checked first because its result decides which connection string the
            // Azure check may use.
            if (_databaseExistenceChecker.DatabaseExists(databaseConnectionInfo))
                return CreateExistent(databaseConnectionInfo);

            // The database was just found missing, so the Azure check uses the string without an
            // initial catalog; a non-Azure result yields the on-premises non-existent strategy.
            return _azureDatabaseChecker.IsDatabaseAzure(databaseConnectionInfo.ConnectionStringNoInitCatalog)
                ? (IDatabaseConnectionStrategy)new AzureNonExistentDatabaseConnectionStrategy(databaseConnectionInfo, _databaseServerInformationRetriever)
                : CreateOnPremisesNonExistent(databaseConnectionInfo);
        }

        public IDatabaseConnectionStrategy CreateExistent(DatabaseConnectionInfo databaseConnectionInfo)
        {
            return _azureDatabaseChecker.IsDatabaseAzure(databaseConnectionInfo.ConnectionString)
                ? (IDatabaseConnectionStrategy)new AzureExistentDatabaseConnectionStrategy(databaseConnectionInfo, _databaseServerInformationRetriever)
                : new OnPremisesExistentDatabaseConnectionStrategy(databaseConnectionInfo, _databaseFileInfoRetriever, _databaseServerInformationRetriever);
        }

        /// <summary>
        /// Builds the on-premises non-existent strategy directly, running neither the existence
        /// check nor the Azure check.
        /// </summary>
        public IDatabaseConnectionStrategy CreateOnPremisesNonExistent(DatabaseConnectionInfo databaseConnectionInfo)
        {
            return new OnPremisesNonExistentDatabaseConnectionStrategy(databaseConnectionInfo, 
                _databaseFileInfoRetriever, _databaseServerInformationRetriever);
        }
    }
}

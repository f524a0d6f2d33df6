/*
 * Picks where an empty database for schema work comes from, in a fixed order of priority. A
 * supplied temporary database connection is used as it stands. Otherwise a new database is created
 * on a supplied temporary server, and only when neither is set is one created on LocalDB. Each
 * branch logs its choice at verbose level before delegating to the database provider.
 */
using ZalriLio.DLMAutomation.Compare.Projects;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    class EmptyDatabaseProvider : IEmptyDatabaseProvider
    {
        private readonly IDatabaseProvider _databaseProvider;
        private readonly ILog _log;

        public EmptyDatabaseProvider(IDatabaseProvider databaseProvider,
            ILog log)
        {
            _databaseProvider = databaseProvider;
            _log = log;
        }
        public IDatabase GetEmptyDatabase(CreateDatabaseParameters createDatabaseParameters, string collation)
        {
            // The existing-instance branch gets the compare options and filter path but not the
            // collation or timeout, which only the two create branches use.
            if (createDatabaseParameters.TemporaryDatabaseConnection != null)
            {
                _log.Verbose (string.Format("Using {0}.", createDatabaseParameters.TemporaryDatabaseConnection));
                return _databaseProvider.GetExistingInstance(createDatabaseParameters.TemporaryDatabaseConnection,createDatabaseParameters.SqlCompareOptions , createDatabaseParameters.FilterFilePath);
            }
            if (createDatabaseParameters.TemporaryServerConnection != null)
            {
                _log.Verbose(string.Format("Using temporary database on {0}.", createDatabaseParameters.TemporaryServerConnection));
                return _databaseProvider.CreateOnServer(createDatabaseParameters.TemporaryServerConnection, collation, createDatabaseParameters.Timeout);
            }

            _log.Verbose("Using temporary database on LocalDB.");
            return _databaseProvider.CreateOnLocalDb(collation, createDatabaseParameters.Timeout);
        }
    }
}

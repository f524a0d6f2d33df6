/*
 * Represents a temporary database that is removed when disposed. Dispose first checks whether the
 * database still exists and only then drops it through a server-level connection. A second
 * dispose, or one after the database is already gone, therefore finds nothing to drop.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Sql;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public class ScratchDatabase : IDatabase
    {
        private readonly ISqlExecutor _sqlExecutor;
        private readonly ILog _log;
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly int _timeout;

        public DatabaseConnection DatabaseConnection { get; }

        public ScratchDatabase(DatabaseConnection databaseConnection,
                                       ISqlExecutor sqlExecutor,
                                       ILog log,
                                       IDatabaseExistenceChecker databaseExistenceChecker,
                                       int timeout = 0)
        {
            DatabaseConnection = databaseConnection;
            _sqlExecutor = sqlExecutor;
            _log = log;
            _databaseExistenceChecker = databaseExistenceChecker;
            _timeout = timeout;
        }

        public void Dispose()
        {
            bool databaseExists = _databaseExistenceChecker.CheckDatabaseExists(DatabaseConnection.ConnectionString.UnmaskedValue);
            
            if (databaseExists)
            {
                _log.Verbose(string.Format("Dropping temporary database '{0}' on '{1}'.", DatabaseConnection.Database, DatabaseConnection.ServerInstance));
                var serverConnection = new DatabaseServerConnection(DatabaseConnection);
                // Closing brackets are doubled so the name stays inside the bracket quoting; for
                // example, a]b becomes [a]]b].
                var quotedName = DatabaseConnection.Database?.Replace("]", "]]");
                // Switching to single-user mode with immediate rollback ends other sessions first,
                // because DROP DATABASE fails while connections are open. Both statements are sent
                // as one batch using the stored timeout.
                _sqlExecutor.ExecuteNonQuery(serverConnection,
                    $"ALTER DATABASE [{quotedName}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE [{quotedName}];", _timeout);
            }

        }
    }
}

/*
 * An immutable set of settings for getting an empty database. TemporaryDatabaseProvider passes it
 * whole to the empty-database provider, and every property is set once in the constructor.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    /// <summary>
    /// Where a temporary database comes from (an existing database, a server, or LocalDB when
    /// neither is given) and how schemas are deployed to it.
    /// </summary>
    public class CreateDatabaseParameters
    {
        /// <summary>
        /// Stores every value as given, with no checks, so both connections may be null.
        /// </summary>
        public CreateDatabaseParameters(DatabaseServerConnection temporaryServerConnection,
            DatabaseConnection temporaryDatabaseConnection, string sqlCompareOptions,
            TransactionIsolationLevel transactionIsolationLevel, string filterFilePath, int timeout,
            bool ignoreParserErrors)
        {
            // The server to create a new temporary database on; it is used when no database
            // connection is given.
            TemporaryServerConnection = temporaryServerConnection;
            // An existing database to use instead of creating one.
            TemporaryDatabaseConnection = temporaryDatabaseConnection;
            // An unparsed options string, of the kind that PerformUpdate parses with
            // ParseSqlCompareOptionsParameter over default options.
            SqlCompareOptions = sqlCompareOptions;
            TransactionIsolationLevel = transactionIsolationLevel;
            FilterFilePath = filterFilePath;
            Timeout = timeout;
            // When true, script parse failures do not stop the deploy; PerformUpdate then removes
            // ThrowOnFileParseFailed from its options.
            IgnoreParserErrors = ignoreParserErrors;
        }

        public DatabaseServerConnection TemporaryServerConnection { get; }

        public DatabaseConnection TemporaryDatabaseConnection { get; }

        public string SqlCompareOptions { get; }

        public TransactionIsolationLevel TransactionIsolationLevel { get; }

        public string FilterFilePath { get; }

        public int Timeout { get; }

        public bool IgnoreParserErrors { get; }
    }
}

/*
 * Supplies the database used for schema work: either a new scratch database on LocalDB or on a
 * given server, or an existing database that is cleaned first. Creating one validates the server
 * connection, then runs CREATE DATABASE under a generated name with an optional checked collation.
 * The result is wrapped in a ScratchDatabase, then the TRUSTWORTHY and conditional change-tracking
 * statements run; if either fails, the wrapper is disposed before the exception propagates. The
 * LocalDB path also enables CLR at server level first. All SQL goes through the injected executor
 * with the caller's timeout.
 */
using System;
using System.Text.RegularExpressions;
using ZalriLio.DLMAutomation.Compare.Compare;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Compare.SqlProcessing;
using ZalriLio.DLMAutomation.Compare.Validation;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Sql;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal class DatabaseProvider : IDatabaseProvider
    {
        private readonly ISchemaUpdater _schemaUpdater;
        private readonly ILocalDbConnector _localDbConnector;
        private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
        private readonly IDatabaseConnectionValidator _databaseConnectionValidator;
        private readonly IDatabaseNameProvider _databaseNameProvider;
        private readonly ILog _log;
        private readonly ISqlExecutor _sqlExecutor;

        public DatabaseProvider(IDatabaseConnectionValidator databaseConnectionValidator, IDatabaseNameProvider databaseNameProvider, ISqlExecutor sqlExecutor, ISchemaUpdater schemaUpdater, ILog log, ILocalDbConnector localDbConnector, IDatabaseExistenceChecker databaseExistenceChecker)
        {
            _databaseConnectionValidator = databaseConnectionValidator;
            _databaseNameProvider = databaseNameProvider;
            _sqlExecutor = sqlExecutor;
            _schemaUpdater = schemaUpdater;
            _log = log;
            _localDbConnector = localDbConnector;
            _databaseExistenceChecker = databaseExistenceChecker;
        }

        /// <summary>
        /// CLR is enabled on the LocalDB instance before delegating, so the server setting is
        /// already in place when the database is created; CreateOnServer called directly does not
        /// do this.
        /// </summary>
        public IDatabase CreateOnLocalDb(string collation, int commandTimeout)
        {
            var databaseServerConnection = _localDbConnector.GetLocalDbServerConnection();
            SetClrOn(databaseServerConnection, commandTimeout);
            return CreateOnServer(databaseServerConnection, collation, commandTimeout);
        }

        public IDatabase CreateOnServer(DatabaseServerConnection databaseServerConnection,
                                                string collation, int timeout)
        {
            // Fails with a terminating error before anything is created if the server cannot be
            // reached; the label is the parameter name shown in that error.
            _databaseConnectionValidator.Validate(databaseServerConnection, "TemporaryDatabaseServer");

            var databaseName = CreateTempDatabase(databaseServerConnection, collation, timeout);
            // The wrapper is built right after CREATE DATABASE succeeds so that a failure in the
            // setup steps below can still hand it to Dispose before rethrowing.
            var scratchDatabase = new ScratchDatabase(new DatabaseConnection(
                                                          databaseServerConnection.ServerInstance,
                                                          databaseName, databaseServerConnection.SQLServerCredential),
                                                      _sqlExecutor, _log, _databaseExistenceChecker, timeout);
            try
            {
                SetTrustWorthyOn(databaseServerConnection, databaseName, timeout);
                EnableChangeTrackingFlagForLocalDb(databaseServerConnection, databaseName, timeout);
            }
            catch (Exception)
            {
                // The bare throw rethrows the original exception with its stack trace intact,
                // after the wrapper has been disposed.
                scratchDatabase.Dispose();
                throw;
            }

            _log.Verbose(string.Format("Created temporary database '{0}' on '{1}'.",
                                       databaseName,
                                       databaseServerConnection.ServerInstance));
            return scratchDatabase;
        }

        public IDatabase GetExistingInstance(DatabaseConnection databaseConnection, string sqlCompareOptions,
                                                    string filterFilePath)
        {
            // Checks that catalog and server are present and that a connection to the catalog
            // opens, before the database is touched.
            _databaseConnectionValidator.Validate(databaseConnection, "TemporaryDatabase");

            var runningDatabase = new ExistingDatabase(databaseConnection);
            // The existing database is cleaned through the schema updater using the caller's
            // compare options and filter file; the wrapper is returned only if Clean does not
            // throw.
            _schemaUpdater.Clean(runningDatabase, sqlCompareOptions, filterFilePath);
            return runningDatabase;

        }

        private string CreateTempDatabase(DatabaseServerConnection connection, string collation, int commandTimeout)
        {
            // The generated name is placed inside square brackets in the statement, e.g. the
            // prefix followed by a GUID with hyphens.
            var databaseName = _databaseNameProvider.GetName();
            var createDb = $"CREATE DATABASE [{databaseName}]";
            if (!string.IsNullOrEmpty(collation))
            {
                // The collation is spliced into the SQL text, so it must be word characters only:
                // 'Latin1_General_CI_AS' passes, while 'Latin1 General' or anything with brackets
                // or semicolons throws ArgumentException before any SQL runs. A null or empty
                // collation omits the COLLATE clause, leaving the server default.
                if (!Regex.IsMatch(collation, @"^\w+$"))
                    throw new ArgumentException($"'{collation}' is not a valid collation name.", nameof(collation));
                createDb = $"{createDb} COLLATE {collation}";
            }

            _sqlExecutor.ExecuteNonQuery(connection, createDb, commandTimeout);
            return databaseName;
        }

        /// <summary>
        /// Sets the server-wide 'clr enabled' option to 1; RECONFIGURE has to follow for the new
        /// value to take effect.
        /// </summary>
        private void SetClrOn(DatabaseServerConnection connection, int commandTimeout)
        {
            _sqlExecutor.ExecuteNonQuery(connection, "sp_configure 'clr enabled', 1;",
                                         commandTimeout);
            _sqlExecutor.ExecuteNonQuery(connection, "RECONFIGURE", commandTimeout);
        }

        /// <summary>
        /// Runs on the server-level connection, naming the new database explicitly rather than
        /// connecting to it.
        /// </summary>
        private void SetTrustWorthyOn(DatabaseServerConnection connection, string databaseName, int commandTimeout)
        {
            _sqlExecutor.ExecuteNonQuery(connection,
                                         $"ALTER DATABASE [{databaseName}] SET TRUSTWORTHY ON",
                                         commandTimeout);
        }

        /// <summary>
        /// Sends one conditional batch: change tracking, with automatic cleanup off, is turned on
        /// only when SERVERPROPERTY('EditionID') equals the fixed value; on any other server the
        /// batch does nothing and no error occurs.
        /// </summary>
        private void EnableChangeTrackingFlagForLocalDb(DatabaseServerConnection connection, string databaseName, int commandTimeout)
        {
            _sqlExecutor.ExecuteNonQuery(connection, $"\r\nIF (CAST(SERVERPROPERTY('EditionID') AS BIGINT) = -1592396055) BEGIN\r\n\tALTER DATABASE [{databaseName}] SET CHANGE_TRACKING = ON (AUTO_CLEANUP = OFF)\r\nEND\r\n",
                                                commandTimeout);
        }
    }
}

/*
 * Checks connection details before use and reports problems as terminating errors labelled with
 * the caller's parameter name. For a database connection, it requires a non-blank catalog and
 * server, opens a connection with the compare connection string and switches to the catalog. For a
 * server connection, it requires a server and opens a connection with the unmasked string. Inside
 * the open step, SqlException and every other exception map to separate error codes.
 */
using System;
using System.Data.SqlClient;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.OS;

namespace ZalriLio.DLMAutomation.Compare.Validation
{
    internal class DatabaseConnectionValidator : IDatabaseConnectionValidator
    {
        private readonly IDbConnectionFactory _connectionFactory;

        public DatabaseConnectionValidator(IDbConnectionFactory connectionFactory)
        {
            _connectionFactory = connectionFactory;
        }

        public void Validate(DatabaseConnection databaseConnection, string parameterName)
        {
            // Delegates to the private check; the server overload below has its own separate code.
            ValidateDatabaseConnection(databaseConnection, parameterName);
        }

        private void ValidateDatabaseConnection(DatabaseConnection databaseConnection, string parameterName)
        {
            // The catalog is checked before the server, so a connection missing both reports the
            // missing catalog.
            if (string.IsNullOrWhiteSpace(databaseConnection.Database))
                throw TerminatingException.New(CoreErrors.DbConnectionStringMissingTheInitialCatalogValue, null,
                                               databaseConnection, parameterName);
            if (string.IsNullOrWhiteSpace(databaseConnection.ServerInstance))
            {
                throw TerminatingException.New(CoreErrors.DbConnectionStringMissingTheDataSourceValue, null,
                                               databaseConnection, parameterName);
            }

            var connectionString = databaseConnection.GetCompareConnectionString();
            try
            {
                using (var connection = _connectionFactory.OpenConnection(connectionString))
                {
                    // A successful open followed by ChangeDatabase shows that the server accepts
                    // the login and that the catalog can be switched to; no other statement is
                    // run.
                    connection.ChangeDatabase(databaseConnection.Database);
                    connection.Close();
                }
            }
            catch (SqlException sqlException)
            {
                throw TerminatingException.New(CoreErrors.DbConnectionSqlException, sqlException,
                                               databaseConnection, sqlException.Message, parameterName);
            }
            catch (Exception exception)
            {
                // Any non-SQL failure while opening or switching is reported with the whole
                // exception passed as a message argument.
                throw TerminatingException.New(CoreErrors.DbConnectionUnspecifiedError, exception,
                                               databaseConnection, exception, parameterName);
            }
        }

        public void Validate(DatabaseServerConnection databaseServerConnection, string parameterName)
        {
            if (string.IsNullOrWhiteSpace(databaseServerConnection.ServerInstance))
            {
                throw TerminatingException.New(CoreErrors.DbConnectionStringMissingTheDataSourceValue, null,
                                               databaseServerConnection, parameterName);
            }
            
            // Unlike the database overload, this uses the unmasked connection string directly and
            // never switches database, so it checks only server reachability and login.
            var connectionString = databaseServerConnection.ConnectionString.UnmaskedValue;
            try
            {
                using (var connection = _connectionFactory.OpenConnection(connectionString))
                {
                    connection.Close();
                }
            }
            catch (SqlException sqlException)
            {
                throw TerminatingException.New(CoreErrors.DbServerConnectionSqlException, sqlException,
                                               databaseServerConnection, sqlException.Message, parameterName);
            }
            catch (Exception exception)
            {
                throw TerminatingException.New(CoreErrors.DbServerConnectionUnspecifiedError, exception,
                                               databaseServerConnection, exception, parameterName);
            }
        }
    }
}

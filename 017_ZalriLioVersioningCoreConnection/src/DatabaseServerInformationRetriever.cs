/*
 * Asks a SQL Server instance for its names with single-value queries, each on its own short-lived
 * connection: one query builds the named pipe path from the machine and instance names, the other
 * returns @@SERVERNAME.
 */
using System.Data.SqlClient;

namespace ZalriLio.Versioning.Core.Connections
{
    internal sealed class DatabaseServerInformationRetriever : IDatabaseServerInformationRetriever
    {
        /// <summary>
        /// The pipe SQL Server listens on: \\machine\pipe\sql\query for a default instance,
        /// \\machine\pipe\MSSQL$instance\sql\query for a named one.
        /// </summary>
        public string RetrieveNamedPipeDatabaseServerName(DatabaseConnectionInfo connection)
        {
            // For a default instance InstanceName is NULL, so the whole concatenation inside
            // ISNULL is NULL and falls back to '', which drops the MSSQL$ segment.
            var query = "SELECT '\\\\' + CAST(SERVERPROPERTY('MachineName') AS nvarchar(128)) + '\\pipe\\' "
                + "+ ISNULL('MSSQL$' + CAST(SERVERPROPERTY('InstanceName') AS nvarchar(128)) + '\\', '') + 'sql\\query'";
            return _scalar(connection.ConnectionStringNoInitCatalog, query);
        }

        public string RetrieveInternalServerName(string connectionString)
        {
            return _scalar(connectionString, "SELECT @@SERVERNAME");
        }

        private static string _scalar(string connectionString, string query)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(query, connection))
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row, and 'as string' yields
                // null instead of throwing when that value is NULL or not text.
                return command.ExecuteScalar() as string;
            }
        }
    }
}

using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace ZalriLio.Versioning.Core.Connections
{
    internal sealed class DatabaseExistenceChecker : IDatabaseExistenceChecker
    {
        /// <summary>
        /// DB_ID returns NULL for a name the server does not know, so the query yields the int 0 or
        /// 1.
        /// </summary>
        private const string DatabaseExistsQuery = "SELECT CASE WHEN DB_ID(@databaseName) IS NULL THEN 0 ELSE 1 END";

        public bool DatabaseExists(DatabaseConnectionInfo connProperties)
        {
            using (var connection = new SqlConnection(connProperties.ConnectionStringNoInitCatalog))
            using (var command = _createCommand(connProperties, connection))
            {
                connection.Open();
                // The CASE yields an int, which the unboxing cast needs.
                return (int)command.ExecuteScalar() == 1;
            }
        }

        public async Task<bool> DatabaseExistsAsync(DatabaseConnectionInfo connProperties, CancellationToken token)
        {
            using (var connection = new SqlConnection(connProperties.ConnectionStringNoInitCatalog))
            using (var command = _createCommand(connProperties, connection))
            {
                await connection.OpenAsync(token);
                return (int)await command.ExecuteScalarAsync(token) == 1;
            }
        }

        /// <summary>
        /// The server is asked without the catalog, since opening a missing database fails.
        /// </summary>
        private static SqlCommand _createCommand(DatabaseConnectionInfo connProperties, SqlConnection connection)
        {
            var command = new SqlCommand(DatabaseExistsQuery, connection);
            // The name is passed as a parameter, not spliced into the query text, and is read from
            // the catalog of the full connection string.
            command.Parameters.AddWithValue("@databaseName", new SqlConnectionStringBuilder(connProperties.ConnectionString).InitialCatalog);
            return command;
        }
    }
}

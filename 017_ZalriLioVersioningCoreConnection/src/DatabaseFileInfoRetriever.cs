/*
 * Reads the SQL Server instance's default backup, data and log folders with one query, over a
 * connection that is opened and disposed within each call. A NULL server property comes back as an
 * empty string.
 */
using System.Data.SqlClient;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;

namespace ZalriLio.Versioning.Core.Connections
{
    internal sealed class DatabaseFileInfoRetriever : IDatabaseFileInfoRetriever
    {
        private const string PathsQuery = "SELECT CAST(SERVERPROPERTY('InstanceDefaultBackupPath') AS nvarchar(4000)), "
            + "CAST(SERVERPROPERTY('InstanceDefaultDataPath') AS nvarchar(4000)), CAST(SERVERPROPERTY('InstanceDefaultLogPath') AS nvarchar(4000))";

        /// <summary>
        /// The server's default paths; a path the server does not report is empty.
        /// </summary>
        public DatabasePaths GetDatabasePaths(string connectionString)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(PathsQuery, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    reader.Read();
                    return new DatabasePaths(_text(reader, 0), _text(reader, 1), _text(reader, 2));
                }
            }
        }

        /// <summary>
        /// SERVERPROPERTY gives NULL for a property the server does not report. IsDBNull turns that
        /// into an empty string, since GetString throws on NULL.
        /// </summary>
        private static string _text(SqlDataReader reader, int index) => reader.IsDBNull(index) ? string.Empty : reader.GetString(index);
    }
}

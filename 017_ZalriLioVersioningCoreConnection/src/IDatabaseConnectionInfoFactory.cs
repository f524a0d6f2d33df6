/*
 * Produces DatabaseConnectionInfo for a named database from either a raw connection string or a
 * SqlConnectionStringBuilder.
 */
using System.Data.SqlClient;

namespace ZalriLio.Versioning.Core.Connections
{
    public interface IDatabaseConnectionInfoFactory
    {
        DatabaseConnectionInfo GetConnectionProperties(string connectionString, string databaseName);
        DatabaseConnectionInfo GetConnectionProperties(SqlConnectionStringBuilder connectionStringBuilder, string databaseName);
    }
}

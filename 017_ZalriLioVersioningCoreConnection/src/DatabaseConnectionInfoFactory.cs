using System.Data.SqlClient;

namespace ZalriLio.Versioning.Core.Connections
{
    internal sealed class DatabaseConnectionInfoFactory : IDatabaseConnectionInfoFactory
    {
        public DatabaseConnectionInfo GetConnectionProperties(string connectionString, string databaseName)
        {
            return GetConnectionProperties(new SqlConnectionStringBuilder(connectionString), databaseName);
        }

        /// <summary>
        /// The builder is copied, so the caller's builder keeps its own catalog.
        /// </summary>
        public DatabaseConnectionInfo GetConnectionProperties(SqlConnectionStringBuilder connectionStringBuilder, string databaseName)
        {
            // InitialCatalog is set even when the string already names another database, so
            // databaseName always wins.
            var withCatalog = new SqlConnectionStringBuilder(connectionStringBuilder.ConnectionString) { InitialCatalog = databaseName };
            var withoutCatalog = new SqlConnectionStringBuilder(connectionStringBuilder.ConnectionString);
            // Without the keyword the login opens its default database.
            withoutCatalog.Remove("Initial Catalog");
            return new DatabaseConnectionInfo(withCatalog.ConnectionString, withoutCatalog.ConnectionString);
        }
    }
}

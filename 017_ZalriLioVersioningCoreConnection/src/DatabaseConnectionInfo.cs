namespace ZalriLio.Versioning.Core.Connections
{
    /// <summary>
    /// The connection string of a target database, and the same string without its initial
    /// catalog for work that must not open the database itself.
    /// </summary>
    public sealed class DatabaseConnectionInfo
    {
        public DatabaseConnectionInfo(string connectionString, string connectionStringNoInitCatalog)
        {
            ConnectionString = connectionString;
            ConnectionStringNoInitCatalog = connectionStringNoInitCatalog;
        }

        public string ConnectionString { get; }

        public string ConnectionStringNoInitCatalog { get; }
    }
}

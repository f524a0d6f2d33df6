/*
 * Retrieves a named-pipe server name from connection info, or an internal server name from a
 * connection string.
 */
namespace ZalriLio.Versioning.Core.Connections
{
    public interface IDatabaseServerInformationRetriever
    {
        string RetrieveNamedPipeDatabaseServerName(DatabaseConnectionInfo connection);
        string RetrieveInternalServerName(string connectionString);
    }
}

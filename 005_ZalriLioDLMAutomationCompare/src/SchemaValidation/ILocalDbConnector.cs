/*
 * Contract giving either a temporary LocalDB database connection or a connection to the LocalDB
 * server.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public interface ILocalDbConnector
    {
        DatabaseConnection GetTempLocalDbConnection();
        DatabaseServerConnection GetLocalDbServerConnection();
    }
}

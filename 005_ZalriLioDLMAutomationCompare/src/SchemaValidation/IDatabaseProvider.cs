/*
 * Contract for creating a database on LocalDB or a given server with a collation and timeout, or
 * getting an existing one with compare options and a filter path.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public interface IDatabaseProvider
    {
        IDatabase CreateOnLocalDb (string collation, int commandTimeout);

        IDatabase CreateOnServer (DatabaseServerConnection databaseServerConnection,
            string collation,
            int timeout);

        IDatabase GetExistingInstance (DatabaseConnection databaseConnection,
            string sqlCompareOptions,
            string filterFilePath);
    }
}

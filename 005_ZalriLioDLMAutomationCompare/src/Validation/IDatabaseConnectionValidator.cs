/*
 * Contract for validating a database connection or a server connection, given the parameter name
 * it came from.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Validation
{
    public interface IDatabaseConnectionValidator
    {
        void Validate (DatabaseConnection databaseConnection, string parameterName);

        void Validate (DatabaseServerConnection databaseServerConnection, string parameterName);
    }
}

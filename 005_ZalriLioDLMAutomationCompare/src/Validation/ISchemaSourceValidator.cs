/*
 * Contract for validating a schema source, given the parameter name it came from.
 */
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Validation
{
    public interface ISchemaSourceValidator
    {
        void ValidateSchemaSource (ISchemaSource schemaSource, string parameterName);
    }
}

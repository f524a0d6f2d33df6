/*
 * Contract for getting a filter from a schema source, or selecting one when an explicit filter
 * file path is also given.
 */
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.Filters
{
    public interface IFilterProvider
    {
        Filter GetFilterFromSchemaSource (ISchemaSource schemaSource);

        Filter SelectFilter (ISchemaSource sourceSchema, string explicitFilterFilePath);
    }
}

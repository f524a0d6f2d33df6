/*
 * Contract to get an empty database from creation parameters and a collation.
 */
using ZalriLio.DLMAutomation.Compare.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal interface IEmptyDatabaseProvider
    {
        IDatabase GetEmptyDatabase (CreateDatabaseParameters createDatabaseParameters, string collation);
    }
}

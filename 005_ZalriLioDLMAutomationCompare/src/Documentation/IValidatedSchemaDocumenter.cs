/*
 * Contract for documenting a project against a server and database name, with database creation
 * parameters, and returning schema documentation.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;

namespace ZalriLio.DLMAutomation.Compare.Documentation
{
    public interface IValidatedSchemaDocumenter
    {
        SchemaDocumentation Document (IProject project,
            string serverName,
            string databaseName,
            CreateDatabaseParameters createDatabaseParameters);
    }
}

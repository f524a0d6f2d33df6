/*
 * Contract for building a project into a database, either from a project path or, without
 * warnings, from a project object.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal interface IProjectBuilder
    {
        void Build (IProjectPath projectPath, IDatabase database, CreateDatabaseParameters createDatabaseParameters);

        void BuildWithoutWarnings (IProject project,
            IDatabase database,
            CreateDatabaseParameters createDatabaseParameters);
    }
}

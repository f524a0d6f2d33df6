/*
 * Contract for validating a project at a path against a given database and creation parameters,
 * returning the resulting project.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    internal interface IDiskBackedProjectValidator
    {
        IProject ValidateProject (IProjectPath projectPath,
            IDatabase database,
            CreateDatabaseParameters createDatabaseParameters);
    }
}

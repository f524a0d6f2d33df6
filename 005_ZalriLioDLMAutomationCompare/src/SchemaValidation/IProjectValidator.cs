/*
 * Contract for validating a project at a path, either with database creation parameters or
 * manually from the path alone.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.Projects;

namespace ZalriLio.DLMAutomation.Compare.SchemaValidation
{
    public interface IProjectValidator
    {
        IProject ValidateProject (string projectPath, CreateDatabaseParameters createDatabaseParameters);

        IProject ManualValidateProject (string projectPath);
    }
}

/*
 * Contract for getting a database for a project, given either a project path or a project object,
 * plus creation parameters.
 */
using ZalriLio.DLMAutomation.Compare.Domain.Projects;
using ZalriLio.DLMAutomation.Compare.SchemaValidation;

namespace ZalriLio.DLMAutomation.Compare.Projects
{
    public interface ITemporaryDatabaseProvider
    {
        IDatabase GetDatabase (IProjectPath project, CreateDatabaseParameters createDatabaseParameters);

        IDatabase GetDatabase(IProject project, CreateDatabaseParameters createDatabaseParameters);
    }
}

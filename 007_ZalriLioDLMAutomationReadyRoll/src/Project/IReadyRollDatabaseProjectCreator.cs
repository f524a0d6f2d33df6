/*
 * Builds the engine's database project model from a project file in a temporary folder, using a
 * connection string.
 */
using ZalriLio.DLMAutomation.Shared.OS.Temp;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Project
{
    public interface IReadyRollDatabaseProjectCreator
    {
        IDatabaseProject CreateDatabaseProject(ITemporaryFolder temporaryFolder, string sqlProjFileName, string connectionString);
    }
}

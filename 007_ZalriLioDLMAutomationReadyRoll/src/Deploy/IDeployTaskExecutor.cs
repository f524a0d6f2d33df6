/*
 * Contract for deploying a database project using the caller's connection and snapshot settings.
 */
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Deploy
{
    public interface IDeployTaskExecutor
    {
        void Execute(IDatabaseProject databaseProject, DeployTaskExecutorParameters deployTaskExecutorParameters);
    }
}

/*
 * Declares a service with two operations that take the same inputs (a database connection, change
 * scripts, a project folder path and project settings) and mark those change scripts as imported
 * or as not deployed.
 */
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;

namespace ZalriLio.Versioning.Core.DatabaseSync
{
    public interface IMarkAsDeployedService
    {
        void MarkAsImported(
            DatabaseConnectionInfo connection,
            MarkAsDeployedChangeScripts changeScripts,
            string projectFolderPath,
            ZalriLio.Versioning.Engine.Api.VersioningProject.DatabaseProjectSettings settings);

        void MarkAsNotDeployed(
            DatabaseConnectionInfo connection,
            MarkAsDeployedChangeScripts changeScripts,
            string projectFolderPath,
            ZalriLio.Versioning.Engine.Api.VersioningProject.DatabaseProjectSettings settings);
    }
}

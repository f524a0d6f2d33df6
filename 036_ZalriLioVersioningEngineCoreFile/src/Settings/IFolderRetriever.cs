/*
 * Contract that resolves the project's script folder paths from its filesystem information:
 * migrations, programmable objects, pre-deployment scripts, post-deployment scripts and the schema
 * model each map to one path, while additional scripts can span several folders and come back as a
 * sequence.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Settings
{
    public interface IFolderRetriever
    {
        string GetMigrationsFolderPath(ProjectFileSystemInfo projectFileSystemInfo);

        string GetProgrammableObjectsFolderPath(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetAdditionalScriptsFolderPaths(ProjectFileSystemInfo projectFileSystemInfo);

        string GetPreDeploymentScriptsFolderPath(ProjectFileSystemInfo projectFileSystemInfo);

        string GetPostDeploymentScriptsFolderPath(ProjectFileSystemInfo projectFileSystemInfo);

        string GetSchemaModelFolderPath(ProjectFileSystemInfo projectFileSystemInfo);
    }
}

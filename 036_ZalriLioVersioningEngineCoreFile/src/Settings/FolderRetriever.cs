/*
 * Maps each kind of script folder named in DatabaseProjectSettings to an absolute path. Every
 * getter passes its setting to Combine, which joins it to the project folder and normalizes the
 * result.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Settings
{
    /// <summary>
    /// Resolves the project's script folders from the sub folder settings, against the project folder.
    /// </summary>
    internal sealed class FolderRetriever : IFolderRetriever
    {
        public string GetMigrationsFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // The migrations folder is the deploy-once sub folder. DirectoryStructureCreator and
            // SemanticVersionFolderRetriever both build on this path.
            return Combine(projectFileSystemInfo, projectFileSystemInfo.DatabaseProjectSettings.DeployOnceSubFolder);
        }

        public string GetProgrammableObjectsFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Programmable objects live in the deploy-changes sub folder.
            return Combine(projectFileSystemInfo, projectFileSystemInfo.DatabaseProjectSettings.DeployChangesSubFolder);
        }

        public IEnumerable<string> GetAdditionalScriptsFolderPaths(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // ToList resolves every path now, so later changes to the settings list do not alter
            // the returned paths.
            return projectFileSystemInfo.DatabaseProjectSettings.AdditionalScriptFolders.Select(x => Combine(projectFileSystemInfo, x)).ToList();
        }

        public string GetPreDeploymentScriptsFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return Combine(projectFileSystemInfo, projectFileSystemInfo.DatabaseProjectSettings.PreDeploymentSubFolder);
        }

        public string GetPostDeploymentScriptsFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return Combine(projectFileSystemInfo, projectFileSystemInfo.DatabaseProjectSettings.PostDeploymentSubFolder);
        }

        public string GetSchemaModelFolderPath(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return Combine(projectFileSystemInfo, projectFileSystemInfo.DatabaseProjectSettings.SchemaModelSubFolder);
        }

        private static string Combine(ProjectFileSystemInfo projectFileSystemInfo, string subFolder)
        {
            // GetFullPath resolves "." and ".." segments: project folder C:\Db with sub folder
            // ..\Shared gives C:\Shared. A rooted sub folder replaces the project folder, and a
            // relative project folder is resolved against the current directory.
            return Path.GetFullPath(Path.Combine(projectFileSystemInfo.ProjectFolderPath, subFolder));
        }
    }
}

/*
 * Contract that finds script file paths by category: migrations, programmable objects, additional,
 * pre-deployment and post-deployment scripts, plus plain and recursive listings of a single
 * folder. The migration and programmable-object lookups each have an overload that also takes a
 * caller-supplied sequence of file paths.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public interface IScriptFileRetriever
    {
        IEnumerable<string> GetMigrationScripts(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetMigrationScripts(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> files);

        IEnumerable<string> GetProgrammableObjectScripts(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetProgrammableObjectScripts(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> files);

        IEnumerable<string> GetAdditionalScripts(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetPreDeploymentScripts(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetPostDeploymentScripts(ProjectFileSystemInfo projectFileSystemInfo);

        IEnumerable<string> GetScriptsFromDirectory(string folderPath);

        IEnumerable<string> GetScriptsFromDirectoryRecursively(string folderPath);
    }
}

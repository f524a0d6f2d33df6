/*
 * Lists ".sql" files under the project's script folders, with the folder locations supplied by the
 * folder retriever. The single-argument getters for migrations, programmable objects and pre- and
 * post-deployment scripts create their folder if it is missing and then search it recursively. The
 * overloads that take a file list do not create folders; they only keep the given files that lie
 * inside the folder. Any folder that does not exist yields an empty sequence instead of an error.
 */
#region

using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

#endregion

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    internal sealed class ScriptFileRetriever : IScriptFileRetriever
    {
        readonly IFolderRetriever _folderRetriever;

        public ScriptFileRetriever(IFolderRetriever folderRetriever)
        {
            _folderRetriever = folderRetriever;
        }

        public IEnumerable<string> GetMigrationScripts(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var subFolderName = _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo);
            // Creating the folder here means a fresh project gets its expected layout the first
            // time scripts are listed.
            CreateFolderIfNotExists(subFolderName);

            return GetScriptsFromDirectoryRecursively(subFolderName);
        }

        public IEnumerable<string> GetMigrationScripts(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> files)
        {
            // The given files are made absolute before the intersection, so relative inputs can
            // match. Intersect keeps the folder-listing order and drops duplicates, and it
            // compares strings with the default case-sensitive comparison.
            return GetScriptsFromDirectoryRecursively(_folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo))
                .Intersect(files.Select(Path.GetFullPath));
        }

        public IEnumerable<string> GetProgrammableObjectScripts(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var subFolderName = _folderRetriever.GetProgrammableObjectsFolderPath(projectFileSystemInfo);
            CreateFolderIfNotExists(subFolderName);

            return GetScriptsFromDirectoryRecursively(subFolderName);
        }

        public IEnumerable<string> GetProgrammableObjectScripts(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> files)
        {
            return GetScriptsFromDirectoryRecursively(_folderRetriever.GetProgrammableObjectsFolderPath(projectFileSystemInfo))
                .Intersect(files.Select(Path.GetFullPath));
        }

        public IEnumerable<string> GetAdditionalScripts(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var subFolderNames = _folderRetriever.GetAdditionalScriptsFolderPaths(projectFileSystemInfo);
            // Additional folders are not created. Missing ones contribute nothing, and the results
            // of all folders are joined in the order the paths are returned.
            return subFolderNames.SelectMany(GetScriptsFromDirectoryRecursively);
        }

        public IEnumerable<string> GetPreDeploymentScripts(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var subFolderName = _folderRetriever.GetPreDeploymentScriptsFolderPath(projectFileSystemInfo);
            CreateFolderIfNotExists(subFolderName);

            return GetScriptsFromDirectoryRecursively(subFolderName);
        }

        public IEnumerable<string> GetPostDeploymentScripts(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var subFolderName = _folderRetriever.GetPostDeploymentScriptsFolderPath(projectFileSystemInfo);
            CreateFolderIfNotExists(subFolderName);

            return GetScriptsFromDirectoryRecursively(subFolderName);
        }

        public IEnumerable<string> GetScriptsFromDirectory(string folderPath)
        {
            return GetScriptsFromDirectory(folderPath, SearchOption.TopDirectoryOnly);
        }

        public IEnumerable<string> GetScriptsFromDirectoryRecursively(string folderPath)
        {
            return GetScriptsFromDirectory(folderPath, SearchOption.AllDirectories);
        }

        static IEnumerable<string> GetScriptsFromDirectory(string folderPath, SearchOption searchOption)
        {
            // This guard lets callers that skip folder creation get an empty result instead of the
            // DirectoryNotFoundException that EnumerateFiles throws.
            if (!Directory.Exists(folderPath))
            {
                return Enumerable.Empty<string>();
            }

            // EnumerateFiles is lazy, so files are read from disk only as the caller iterates, and
            // changes made before then are seen.
            return Directory.EnumerateFiles(folderPath, "*.sql", searchOption);
        }

        static void CreateFolderIfNotExists(string subFolderName)
        {
            if (!Directory.Exists(subFolderName))
            {
                Directory.CreateDirectory(subFolderName);
            }
        }
    }
}

/*
 * Turns each pre-deployment script path into a PreScript made of its project-relative name and a
 * factory that opens the file read-only. The stream is opened only when the factory runs, so the
 * caller owns and must dispose it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    internal class PreScriptLoader : IPreScriptLoader
    {
        readonly IScriptFileRetriever _scriptFileRetriever;

        public PreScriptLoader(IScriptFileRetriever scriptFileRetriever)
        {
            _scriptFileRetriever = scriptFileRetriever;
        }

        public IEnumerable<PreScript> Load(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // The Select runs lazily, so the retriever's folder creation and file listing happen
            // only when the caller enumerates.
            return _scriptFileRetriever.GetPreDeploymentScripts(projectFileSystemInfo)
                                       .Select(filePath => new PreScript(GetSubPath(filePath, projectFileSystemInfo.ProjectFolderPath),
                                                                         () => new FileStream(filePath, FileMode.Open, FileAccess.Read)));
        }

        static string GetSubPath(string filePath, string basePath)
        {
            // Removes the project folder text and then any leading separator, e.g.
            // "C:\proj\Post\a.sql" becomes "Post\a.sql".
            return filePath.Replace(basePath, string.Empty).TrimStart(System.IO.Path.DirectorySeparatorChar);
        }
    }
}

/*
 * Decides the kind of a script file from the folder that holds it, using the folder-type lookup,
 * and turns the folder type into a ScriptType. RetrieveValidScriptType also checks the result
 * against an allowed set. On failure it throws with a message that lists the folders where each
 * allowed type may live, found by mapping each allowed ScriptType back to a folder type.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    internal sealed class ScriptTypeRetriever : IScriptTypeRetriever
    {
        readonly IScriptFolderTypeRetriever _scriptFolderTypeRetriever;

        public ScriptTypeRetriever(IScriptFolderTypeRetriever scriptFolderTypeRetriever)
        {
            _scriptFolderTypeRetriever = scriptFolderTypeRetriever;
        }

        public ScriptFolderType RetrieveScriptFolderType(string folderPath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            return _scriptFolderTypeRetriever.RetrieveScriptFolderType(folderPath, projectFileSystemInfo);
        }

        public ScriptType RetrieveScriptType(string filePath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Only the containing directory is passed on, so the match is made on folders, never
            // on the file name.
            var directoryPath = Path.GetDirectoryName(filePath);
            var type = _scriptFolderTypeRetriever.RetrieveScriptFolderType(directoryPath, projectFileSystemInfo);

            return GetScriptTypeFromScriptFolderType(type);
        }

        public ScriptType RetrieveValidScriptType(string filePath, ProjectFileSystemInfo projectFileSystemInfo, IReadOnlyCollection<ScriptType> validTypes)
        {
            var type = RetrieveScriptType(filePath, projectFileSystemInfo);

            if (validTypes.Contains(type))
            {
                return type;
            }

            // The message lists the folders of every allowed type, joined with commas. Types that
            // map to Unknown add no folders.
            throw new VersioningEngineException($"The script {filePath} is not in an expected location. " +
                                                $"Expected locations: {string.Join(", ", GetFolderPathsForFolderTypes(projectFileSystemInfo, validTypes))}");
        }

        IEnumerable<string> GetFolderPathsForFolderTypes(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<ScriptType> validTypes)
        {
            // Each allowed type can own several folders, for example DeployChanges has the
            // programmable-objects folder and the additional folders, so the lists are flattened
            // into one.
            return validTypes.Select(x => GetFolderPathForFolderType(projectFileSystemInfo, x)).SelectMany(x => x);
        }

        IReadOnlyCollection<string> GetFolderPathForFolderType(ProjectFileSystemInfo projectFileSystemInfo, ScriptType scriptType)
        {
            return _scriptFolderTypeRetriever.GetFolderPathsForFolderType(projectFileSystemInfo, GetScriptFolderTypeFromScriptType(scriptType));
        }

        ScriptType GetScriptTypeFromScriptFolderType(ScriptFolderType scriptFolderType)
        {
            switch (scriptFolderType)
            {
                case ScriptFolderType.DeployOnce:
                    return ScriptType.DeployOnce;
                case ScriptFolderType.DeployChanges:
                    return ScriptType.DeployChanges;
                case ScriptFolderType.SchemaObject:
                    return ScriptType.SchemaObject;
                // PreScript, PostScript and any unmatched folder all fall through to Unknown.
                default:
                    return ScriptType.Unknown;
            }
        }

        ScriptFolderType GetScriptFolderTypeFromScriptType(ScriptType scriptType)
        {
            switch (scriptType)
            {
                case ScriptType.DeployOnce:
                    return ScriptFolderType.DeployOnce;
                case ScriptType.DeployChanges:
                    return ScriptFolderType.DeployChanges;
                case ScriptType.SchemaObject:
                    return ScriptFolderType.SchemaObject;
                // Any type other than the three mapped ones becomes ScriptFolderType.Unknown. The
                // folder lookup then returns an empty list unless Unknown is in its table.
                default:
                    return ScriptFolderType.Unknown;
            }
        }


    }
}

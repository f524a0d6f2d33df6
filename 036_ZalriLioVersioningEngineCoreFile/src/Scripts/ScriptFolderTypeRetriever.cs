/*
 * Maps a folder path to a ScriptFolderType by checking which configured script folders it starts
 * with. Each call rebuilds a table from the folder retriever: migrations map to DeployOnce, the
 * programmable-objects folder plus all additional-script folders map to DeployChanges, and the
 * schema model, pre-deployment and post-deployment folders each map to their own type. The same
 * table answers the reverse question of which folders belong to a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;


namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    internal sealed class ScriptFolderTypeRetriever : IScriptFolderTypeRetriever
    {
        readonly IFolderRetriever _folderRetriever;

        public ScriptFolderTypeRetriever(IFolderRetriever folderRetriever)
        {
            _folderRetriever = folderRetriever;
        }

        /// <summary>
        /// The enum values are tried in declaration order, and the first type with a folder path
        /// that is a case-insensitive string prefix of folderPath wins. For example,
        /// "C:\proj\Migrations\1.0.0" starts with "C:\proj\Migrations", so it maps to DeployOnce.
        /// With no match, FirstOrDefault returns the enum's zero value.
        /// </summary>
        public ScriptFolderType RetrieveScriptFolderType(string folderPath, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var scriptFolderPaths = GetScriptFolders(projectFileSystemInfo);

            return Enum.GetValues(typeof(ScriptFolderType))
                       .Cast<ScriptFolderType>()
                       .FirstOrDefault(scriptFolderType =>
                                       scriptFolderPaths.ContainsKey(scriptFolderType) &&
                                       scriptFolderPaths[scriptFolderType].Any(path =>
                                                                               folderPath.StartsWith(path, StringComparison.InvariantCultureIgnoreCase)));
        }

        public IReadOnlyCollection<string> GetFolderPathsForFolderType(ProjectFileSystemInfo projectFileSystemInfo, ScriptFolderType folderType)
        {
            var scriptFolders = GetScriptFolders(projectFileSystemInfo);

            // Types left out of the table get an empty list rather than a KeyNotFoundException.
            if (!scriptFolders.ContainsKey(folderType))
            {
                return new List<string>(0);
            }
            
            return scriptFolders[folderType];
        }

        /// <summary>
        /// Rebuilt on every call without caching, so each lookup reflects the folder retriever's
        /// current answers for the given project.
        /// </summary>
        IReadOnlyDictionary<ScriptFolderType, IReadOnlyCollection<string>> GetScriptFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return new Dictionary<ScriptFolderType, IReadOnlyCollection<string>>
            {
                {ScriptFolderType.DeployOnce, DeployOnceMigrationFolders(projectFileSystemInfo) },
                {ScriptFolderType.DeployChanges, DeployChangesMigrationFolders(projectFileSystemInfo) },
                {ScriptFolderType.SchemaObject, SchemaObjectMigrationFolders(projectFileSystemInfo) },
                {ScriptFolderType.PreScript, PreScriptFolders(projectFileSystemInfo) },
                {ScriptFolderType.PostScript, PostScriptFolders(projectFileSystemInfo) }
            };
        }

        IReadOnlyCollection<string> DeployOnceMigrationFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return new List<string>
            {
                _folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo)
            };
        }

        IReadOnlyCollection<string> DeployChangesMigrationFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var folderPaths = new List<string>
            {
                    _folderRetriever.GetProgrammableObjectsFolderPath(projectFileSystemInfo) //programmability folder
            };

            // Every additional-scripts folder also counts as DeployChanges, so one type can match
            // many paths.
            folderPaths.AddRange(_folderRetriever.GetAdditionalScriptsFolderPaths(projectFileSystemInfo)); // additional scripts folder

            return folderPaths;
        }

        IReadOnlyCollection<string> SchemaObjectMigrationFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return new List<string>
            {
                _folderRetriever.GetSchemaModelFolderPath(projectFileSystemInfo)
            };
        }

        IReadOnlyCollection<string> PreScriptFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return new List<string>
            {
                _folderRetriever.GetPreDeploymentScriptsFolderPath(projectFileSystemInfo)
            };
        }

        IReadOnlyCollection<string> PostScriptFolders(ProjectFileSystemInfo projectFileSystemInfo)
        {
            return new List<string>
            {
                _folderRetriever.GetPostDeploymentScriptsFolderPath(projectFileSystemInfo)
            };
        }
    }
}

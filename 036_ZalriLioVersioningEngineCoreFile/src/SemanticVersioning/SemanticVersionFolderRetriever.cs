/*
 * Finds a project's version folders. It takes the migrations folder path from IFolderRetriever and
 * lists its leaf folders through IMigrationFolderRetriever. It keeps the folders whose own name
 * parses as a semantic version and sorts them with SemanticVersion's ordering.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    /// <summary>
    /// The version folders are the leaf folders under the migrations folder whose names are semantic
    /// versions.
    /// </summary>
    internal sealed class SemanticVersionFolderRetriever : ISemanticVersionFolderRetriever
    {
        private readonly IFolderRetriever _folderRetriever;
        private readonly IMigrationFolderRetriever _migrationFolderRetriever;
        private readonly ISemanticVersionParser _semanticVersionParser;

        public SemanticVersionFolderRetriever(IFolderRetriever folderRetriever, IMigrationFolderRetriever migrationFolderRetriever,
            ISemanticVersionParser semanticVersionParser)
        {
            _folderRetriever = folderRetriever;
            _migrationFolderRetriever = migrationFolderRetriever;
            _semanticVersionParser = semanticVersionParser;
        }

        public IReadOnlyCollection<string> GetSemanticVersionFolderPathsInVersionOrder(ProjectFileSystemInfo projectFileSystemInfo)
        {
            // Only leaves count, so a version-named folder that has subfolders is skipped, while a
            // version-named leaf at any depth is kept. Two folders with the same version in
            // different places both appear, in listing order, since OrderBy is stable. The filter
            // must come before OrderBy because Parse throws on names that are not versions.
            return _migrationFolderRetriever.GetLeafFolders(_folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo))
                .Where(x => _semanticVersionParser.IsValidSemanticVersion(Path.GetFileName(x)))
                .OrderBy(x => _semanticVersionParser.Parse(Path.GetFileName(x)))
                .ToList();
        }
    }
}

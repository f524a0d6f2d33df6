/*
 * Creates a folder below the project's migrations folder and returns its path. The migrations
 * folder comes from IFolderRetriever, so it follows the project settings.
 */
using System.IO;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Core.Filesystem.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    internal sealed class DirectoryStructureCreator : IDirectoryStructureCreator
    {
        private readonly IFolderRetriever _folderRetriever;

        public DirectoryStructureCreator(IFolderRetriever folderRetriever)
        {
            _folderRetriever = folderRetriever;
        }

        public string CreateMigrationsSubDirectory(ProjectFileSystemInfo projectFileSystemInfo, string subpath)
        {
            var path = Path.Combine(_folderRetriever.GetMigrationsFolderPath(projectFileSystemInfo), subpath);
            // CreateDirectory also creates missing parents and does nothing when the folder
            // already exists, so repeating a call succeeds.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}

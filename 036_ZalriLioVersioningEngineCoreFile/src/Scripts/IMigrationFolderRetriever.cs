/*
 * Contract listing a folder's direct subfolders, all nested subfolders, or the leaf folders
 * beneath it.
 */
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    public interface IMigrationFolderRetriever
    {
        IEnumerable<string> GetSubFolders(string folderPath);

        IEnumerable<string> GetSubFoldersRecursively(string folderPath);

        IEnumerable<string> GetLeafFolders(string folderPath);
    }
}

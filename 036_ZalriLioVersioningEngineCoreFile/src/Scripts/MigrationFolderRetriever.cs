/*
 * Lists the folders below a folder through Directory.GetDirectories, either one level deep or at
 * every depth. It also finds leaf folders, which are folders with no subfolders of their own.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Scripts
{
    /// <summary>
    /// A missing folder has no subfolders.
    /// </summary>
    internal sealed class MigrationFolderRetriever : IMigrationFolderRetriever
    {
        public IEnumerable<string> GetSubFolders(string folderPath)
        {
            return GetSubFolders(folderPath, SearchOption.TopDirectoryOnly);
        }

        public IEnumerable<string> GetSubFoldersRecursively(string folderPath)
        {
            return GetSubFolders(folderPath, SearchOption.AllDirectories);
        }

        public IEnumerable<string> GetLeafFolders(string folderPath)
        {
            // The leaf test lists each candidate's direct children again, so a tree of n folders
            // costs n extra directory reads. ToList runs the scan once, at call time, rather than
            // on every enumeration.
            return GetSubFoldersRecursively(folderPath).Where(x => !GetSubFolders(x).Any()).ToList();
        }

        private static IEnumerable<string> GetSubFolders(string folderPath, SearchOption searchOption)
        {
            return Directory.Exists(folderPath) ? Directory.GetDirectories(folderPath, "*", searchOption) : new string[0];
        }
    }
}

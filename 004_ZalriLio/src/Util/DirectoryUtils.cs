/*
 * Deletes a directory tree after clearing the read-only and archive attributes on every file and
 * subdirectory in it. Only an IOException is caught and turned into false. A missing path is
 * skipped by the walk, then Directory.Delete throws DirectoryNotFoundException, an IOException, so
 * the result is false.
 */
using System;
using System.IO;

namespace ZalriLio.Util
{
    /// <summary>
    /// Utilites for dealing with directories
    /// </summary>
    public static class DirectoryUtils
    {
        /// <summary>
        /// Use Directory.Delete, but first make sure files are not readonly
        /// </summary>
        public static bool ForceDelete(string directoryPath)
        {
            try
            {
                MakeAllFilesAndDirectoriesReadWrite(directoryPath);
                Directory.Delete(directoryPath, true);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        private static void MakeAllFilesAndDirectoriesReadWrite(string path)
        {
            // Files go through File.SetAttributes. Directories are changed in place through their
            // Attributes property.
            ForAllFilesAndDirectories(new DirectoryInfo(path), MakeReadOnlyFileNormal,
                                      (DirectoryInfo di) => di.Attributes &= ~(FileAttributes.ReadOnly | FileAttributes.Archive));

        }

        private static void MakeReadOnlyFileNormal(FileInfo fileInfo)
        {
            string filepath = fileInfo.FullName;
            File.SetAttributes(filepath, File.GetAttributes(filepath) & ~(FileAttributes.ReadOnly | FileAttributes.Archive));
        }

        private static void ForAllFilesAndDirectories(DirectoryInfo directoryInfo,
                                                      Action<FileInfo> actionForFiles,
                                                      Action<DirectoryInfo> actionForDirectories)
        {
            // A missing directory is skipped with no action on it.
            if (!directoryInfo.Exists) return;
            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                actionForFiles(fileInfo);

            foreach (DirectoryInfo di in directoryInfo.GetDirectories())
                ForAllFilesAndDirectories(di, actionForFiles, actionForDirectories);

            // Each directory is handled only after all of its files and subdirectories.
            actionForDirectories(directoryInfo);
        }
    }
}

/*
 * Extension methods over IFileSystem: one reports whether a directory is missing or holds no
 * top-level files, the other copies a directory tree recursively.
 */
using System.IO;
using System.Linq;

namespace ZalriLio.Shared.OSAbstractions.File
{
    public static class FileSystemExtensions
    {
        /// <summary>
        /// Only top-level files are checked, so a directory holding just subdirectories counts as
        /// empty.
        /// </summary>
        public static bool DirectoryIsAbsentOrEmpty(this IFileSystem fileSystem, string path) =>
            !fileSystem.DirectoryExists(path) || !fileSystem.EnumerateFiles(path, "*", SearchOption.TopDirectoryOnly).Any();

        public static void CopyAllFiles(this IFileSystem fileSystem, string sourceDirPath, string destinationDirPath)
        {
            fileSystem.CreateDirectory(destinationDirPath);
            
            foreach (var sourceFileName in fileSystem.EnumerateFiles(sourceDirPath, "*", SearchOption.TopDirectoryOnly))
            {
                var destinationFileName = Path.Combine(destinationDirPath, Path.GetFileName(sourceFileName));
                fileSystem.Copy(sourceFileName, destinationFileName, false);
            }

            foreach (var sourceSubDir in fileSystem.EnumerateDirectories(sourceDirPath, "*", SearchOption.TopDirectoryOnly))
            {
                // The subdirectory name is the last separator-delimited segment, e.g. src\lib\x
                // gives dest\x, which the recursive call then fills.
                var destinationSubDirName = Path.Combine(destinationDirPath,
                    sourceSubDir.Split(Path.DirectorySeparatorChar).Last());
                fileSystem.CopyAllFiles(sourceSubDir, destinationSubDirName);
            }
        }
    }
}

/*
 * Helpers over the IFileSystem abstraction. They provide a shared "DLM Automation" temp folder and
 * delete a folder's top-level files and subfolders by age. They also copy a directory tree to and
 * from a read-only map of relative path to file bytes. GetFilesFromDisk makes keys relative to its
 * root, skipping .log files, and WriteFilesToDisk combines such keys with another root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1720:IdentifierContainsTypeName", MessageId = "long", Justification = "System.Int64 name to bytes")]
    public static class FileSystemExtensions
    {
        public static string GetDlmAutomationTempPath(this IFileSystem fileSystem)
        {
            // The subfolder is created on every call, so the returned path can be used at once.
            var dlmAutomationTempPath = Path.Combine(fileSystem.GetTempPath(), "DLM Automation");
            fileSystem.CreateDirectory(dlmAutomationTempPath);
            return dlmAutomationTempPath;
        }

        public static void DeleteOldFiles(this IFileSystem fileSystem, string path, TimeSpan acceptableRange)
        {
            foreach (var filePath in fileSystem.EnumerateFiles(path, "*", SearchOption.TopDirectoryOnly)
                .Where(filePath => fileSystem.GetCreationTime(filePath).Add(acceptableRange) < DateTime.Now))
            {
                fileSystem.DeleteFile(filePath);
            }
        }

        public static void DeleteOldFolders(this IFileSystem fileSystem, string path, TimeSpan acceptableRange)
        {
            foreach (var directory in fileSystem.EnumerateDirectories(path, "*", SearchOption.TopDirectoryOnly)
                .Where(directory => fileSystem.GetCreationTime(directory).Add(acceptableRange) < DateTime.Now))
            {
                // Qualifying subfolders are deleted recursively with all their contents, whatever
                // the age of the files inside.
                fileSystem.DeleteDirectory(directory, true);
            }
        }

        /// <summary>
        /// Files are removed first, then folders. Only the top level of path is examined.
        /// </summary>
        public static void DeleteOldFilesAndFolders(this IFileSystem fileSystem, string path, TimeSpan acceptableRange)
        {
            fileSystem.DeleteOldFiles(path, acceptableRange);
            fileSystem.DeleteOldFolders(path, acceptableRange);
        }

        public static IReadOnlyDictionary<string, byte[]> GetFilesFromDisk(this IFileSystem fileSystem, string path)
        {
            Guard.ArgumentNotNull(path, "path");
            Guard.ArgumentNotNull(fileSystem, "fileSystem");

            // The full root path is split into segments so that their count can be skipped from
            // each file's own segments.
            path = Path.GetFullPath(path);
            var rootPathSegments = path.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            var files = new Dictionary<string, byte[]>();

            foreach (var file in fileSystem.EnumerateFiles(path, "*", SearchOption.AllDirectories).ToList())
            {
                // Files ending in ".log", matched case-sensitively, are left out of the result.
                if (file.EndsWith(".log"))
                    continue;

                // For example, root C:\a has two segments, so C:\a\x\y.sql becomes the key
                // x\y.sql.
                var relPath = Path.Combine(file.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).Skip(rootPathSegments.Count()).ToArray());

                var content = fileSystem.ReadAllBytes(file);

                files.Add(relPath, content);
            }

            return new System.Collections.ObjectModel.ReadOnlyDictionary<string, byte[]>(files);
        }

        static string[] SplitPath(string path)
        {
            return path.Split(new[]
            {
                Path.DirectorySeparatorChar
            }, StringSplitOptions.RemoveEmptyEntries);
        }

        public static void WriteFilesToDisk(this IFileSystem fileSystem, string rootPath,
            IReadOnlyDictionary<string, byte[]> files)
        {
            foreach (var file in files.Keys)
            {
                // Each key is combined with the new root, and the file's folder is created before
                // writing, so nested keys such as x\y.sql need no earlier setup.
                var fullPath = Path.Combine(rootPath, file);
                var content = files[file];
                fileSystem.CreateDirectory(Path.GetDirectoryName(fullPath));
                fileSystem.WriteAllBytes(fullPath, content);
            }
        }
    }
}

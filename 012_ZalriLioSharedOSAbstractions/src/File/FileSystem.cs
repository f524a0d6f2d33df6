/*
 * Passes each IFileSystem member straight to the matching static member of System.IO's File,
 * Directory or Path, with no checks, state or error handling of its own, so callers see the
 * framework's results and exceptions unchanged. ExcludeFromCodeCoverage keeps coverage tools from
 * counting the class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace ZalriLio.Shared.OSAbstractions.File
{
    /// <inheritdoc />
    /// <summary>
    /// Provides the real file system through an <see cref="IFileSystem" /> interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class FileSystem : IFileSystem
    {
        /// <summary>
        /// With overwrite false, an existing destination file makes this throw IOException.
        /// </summary>
        public void Copy(string sourceFileName, string destFileName, bool overwrite) =>
            System.IO.File.Copy(sourceFileName, destFileName, overwrite);

        /// <summary>
        /// Creates any missing parent folders too, and does nothing if the folder already exists.
        /// </summary>
        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        /// <summary>
        /// With recursive false, a folder that still holds entries makes this throw IOException.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive) => Directory.Delete(path, recursive);

        public void DeleteFile(string path) => System.IO.File.Delete(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        /// <summary>
        /// Entries are yielded as the caller enumerates, not gathered into an array first.
        /// </summary>
        public IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption) =>
            Directory.EnumerateDirectories(path, searchPattern, searchOption);

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) =>
            Directory.EnumerateFiles(path, searchPattern, searchOption);

        /// <summary>
        /// Gives false instead of throwing for a null, empty or malformed path.
        /// </summary>
        public bool FileExists(string path) => System.IO.File.Exists(path);

        // Callers ask this of folders as well as files; the framework answers both through File.
        public DateTime GetCreationTime(string path) => System.IO.File.GetCreationTime(path);

        public string GetExtension(string path) => Path.GetExtension(path);

        public string GetRandomFileName() => Path.GetRandomFileName();

        public string GetTempPath() => Path.GetTempPath();

        /// <summary>
        /// The caller owns the returned stream and must dispose it to release the file.
        /// </summary>
        public Stream Open(string path, FileMode mode, FileAccess access, FileShare share) =>
            System.IO.File.Open(path, mode, access, share);

        public byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);

        public string ReadAllText(string path, Encoding encoding) => System.IO.File.ReadAllText(path, encoding);

        public void WriteAllBytes(string path, byte[] bytes) => System.IO.File.WriteAllBytes(path, bytes);

        public void WriteAllText(string path, string contents, Encoding encoding) =>
            System.IO.File.WriteAllText(path, contents, encoding);
    }
}

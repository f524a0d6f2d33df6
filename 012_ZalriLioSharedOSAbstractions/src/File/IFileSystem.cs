using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZalriLio.Shared.OSAbstractions.File
{
    /// <summary>
    /// Provides an abstraction of the <see cref="System.IO.File" />, <see cref="System.IO.Directory" />
    /// and <see cref="System.IO.Path" /> members that the product uses
    /// </summary>
    public interface IFileSystem
    {
        /// <inheritdoc cref="System.IO.File.Copy(string, string, bool)" />
        void Copy(string sourceFileName, string destFileName, bool overwrite);

        /// <inheritdoc cref="System.IO.Directory.CreateDirectory(string)" />
        void CreateDirectory(string path);

        /// <inheritdoc cref="System.IO.Directory.Delete(string, bool)" />
        void DeleteDirectory(string path, bool recursive);

        /// <inheritdoc cref="System.IO.File.Delete(string)" />
        void DeleteFile(string path);

        /// <inheritdoc cref="System.IO.Directory.Exists(string)" />
        bool DirectoryExists(string path);

        /// <inheritdoc cref="System.IO.Directory.EnumerateDirectories(string, string, SearchOption)" />
        IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption);

        /// <inheritdoc cref="System.IO.Directory.EnumerateFiles(string, string, SearchOption)" />
        IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption);

        /// <inheritdoc cref="System.IO.File.Exists(string)" />
        bool FileExists(string path);

        /// <inheritdoc cref="System.IO.File.GetCreationTime(string)" />
        DateTime GetCreationTime(string path);

        /// <inheritdoc cref="System.IO.Path.GetExtension(string)" />
        string GetExtension(string path);

        /// <inheritdoc cref="System.IO.Path.GetRandomFileName()" />
        string GetRandomFileName();

        /// <inheritdoc cref="System.IO.Path.GetTempPath()" />
        string GetTempPath();

        /// <inheritdoc cref="System.IO.File.Open(string, FileMode, FileAccess, FileShare)" />
        Stream Open(string path, FileMode mode, FileAccess access, FileShare share);

        /// <inheritdoc cref="System.IO.File.ReadAllBytes(string)" />
        byte[] ReadAllBytes(string path);

        /// <inheritdoc cref="System.IO.File.ReadAllText(string, Encoding)" />
        string ReadAllText(string path, Encoding encoding);

        /// <inheritdoc cref="System.IO.File.WriteAllBytes(string, byte[])" />
        void WriteAllBytes(string path, byte[] bytes);

        /// <inheritdoc cref="System.IO.File.WriteAllText(string, string, Encoding)" />
        void WriteAllText(string path, string contents, Encoding encoding);
    }
}

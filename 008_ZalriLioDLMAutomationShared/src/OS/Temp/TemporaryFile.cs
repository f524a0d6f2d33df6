/*
 * Ties a file to an object's lifetime: every open, read and write goes to the one path through the
 * injected file system, and disposal removes the file. The members that touch contents call
 * CheckNotDisposed first. FullPath and FileExists have no such check.
 */
using System.IO;
using System.Text;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    /// <summary>
    /// A file at FullPath, created empty at construction when asked, and deleted on dispose if it
    /// is there then.
    /// </summary>
    internal sealed class TemporaryFile : DisposableBase, ITemporaryFile
    {
        private readonly IFileSystem _fileSystem;

        public TemporaryFile(IFileSystem fileSystem, string path, bool createFile)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(path, nameof(path));

            _fileSystem = fileSystem;
            FullPath = path;

            if (createFile)
            {
                // Writing zero bytes leaves an empty file at the path before any other member
                // runs.
                _fileSystem.WriteAllBytes(FullPath, new byte[0]);
            }
        }

        public string FullPath { get; }

        /// <summary>
        /// Asks the file system on every read, so it reflects changes made by others, and it has no
        /// disposal check.
        /// </summary>
        public bool FileExists => _fileSystem.FileExists(FullPath);

        public Stream Open(FileMode fileMode, FileAccess fileAccess, FileShare share)
        {
            CheckNotDisposed();
            return _fileSystem.Open(FullPath, fileMode, fileAccess, share);
        }

        public byte[] ReadAllBytes()
        {
            CheckNotDisposed();
            return _fileSystem.ReadAllBytes(FullPath);
        }

        public string ReadText(Encoding encoding)
        {
            CheckNotDisposed();
            return _fileSystem.ReadAllText(FullPath, encoding);
        }

        public void WriteAllBytes(byte[] bytes)
        {
            CheckNotDisposed();
            _fileSystem.WriteAllBytes(FullPath, bytes);
        }

        protected override void DisposeManagedResources()
        {
            // The existence check lets disposal finish quietly when the file was never created or
            // has already been removed.
            if (_fileSystem.FileExists(FullPath))
            {
                _fileSystem.DeleteFile(FullPath);
            }
        }
    }
}

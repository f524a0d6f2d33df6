/*
 * A temporary directory that exists from construction until disposal, then is deleted recursively.
 * A deletion blocked by an IOException is logged as a warning and does not throw, so disposing
 * never fails because of a locked or read-only directory.
 */
using System.IO;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    internal class TemporaryFolder : DisposableBase, ITemporaryFolder
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;

        public TemporaryFolder(IFileSystem fileSystem, ILog log, string path)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(log, nameof(log));

            _fileSystem = fileSystem;
            _log = log;
            // The path is only ever set here, so it stays fixed for the object's lifetime.
            FullPath = path;

            // The directory is created on construction, so it already exists when the caller
            // receives the object.
            _fileSystem.CreateDirectory(FullPath);
        }

        protected override void DisposeManagedResources()
        {
            // A directory already removed by someone else counts as cleaned up.
            if (!_fileSystem.DirectoryExists(FullPath))
            {
                return;
            }

            try
            {
                // Recursive delete removes all contents along with the directory.
                _fileSystem.DeleteDirectory(FullPath, true);
            }
            catch (IOException e)
            {
                _log.Warning($"Couldn't delete temporary directory '{FullPath}'. " +
                             $"It might be being used by another process, be a read-only directory, or contain a read-only file. " +
                             $"More details: {e.Message}");
            }
        }

        public string FullPath { get; private set; }
    }
}

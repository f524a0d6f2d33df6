/*
 * Hands out TemporaryFolder objects, each with a new random directory under the automation temp
 * path.
 */
using System.IO;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    internal sealed class TemporaryFolderFactory : ITemporaryFolderFactory
    {
        private readonly IFileSystem _fileSystem;
        private readonly ILog _log;

        public TemporaryFolderFactory(IFileSystem fileSystem, ILog log)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));
            Guard.ArgumentNotNull(log, nameof(log));

            _fileSystem = fileSystem;
            _log = log;
        }

        public ITemporaryFolder CreateFolder()
        {
            // The folder exists on disk when this returns, because TemporaryFolder's constructor
            // creates it. The caller owns it and must dispose it to remove the directory.
            return new TemporaryFolder(_fileSystem, _log, Path.Combine(_fileSystem.GetDlmAutomationTempPath(), _fileSystem.GetRandomFileName()));
        }
    }
}

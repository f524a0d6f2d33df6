/*
 * Creates temporary files under the automation temp folder with random names. An optional
 * extension can keep, remove or replace the random name's own extension. Creating the file on disk
 * is left to TemporaryFile, driven by the createFile flag.
 */
using System.IO;
using ZalriLio.Shared.OSAbstractions.File;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    internal sealed class TemporaryFileFactory : ITemporaryFileFactory
    {
        private readonly IFileSystem _fileSystem;

        public TemporaryFileFactory(IFileSystem fileSystem)
        {
            Guard.ArgumentNotNull(fileSystem, nameof(fileSystem));

            _fileSystem = fileSystem;
        }

        private string GetTemporaryFilePath(string fileExtension = null)
        {
            var fileName = _fileSystem.GetRandomFileName();

            // A null extension keeps the random name exactly as generated.
            if (fileExtension != null)
            {
                // An empty string strips the extension, and any other value replaces it.
                // Path.ChangeExtension accepts "zip" or ".zip" alike, so "abc12345.xyz" becomes
                // "abc12345.zip".
                fileName = fileExtension == string.Empty
                    ? Path.GetFileNameWithoutExtension(fileName)
                    : Path.ChangeExtension(fileName, fileExtension);
            }

            // Only the file name is random. The directory is always the automation temp path.
            return Path.Combine(_fileSystem.GetDlmAutomationTempPath(), fileName);
        }

        public ITemporaryFile CreateFileWithExtension(string fileExtension = null, bool createFile = true)
        {
            // Builds the path here and passes createFile through to the TemporaryFile constructor.
            return new TemporaryFile(_fileSystem, GetTemporaryFilePath(fileExtension), createFile);
        }
    }
}

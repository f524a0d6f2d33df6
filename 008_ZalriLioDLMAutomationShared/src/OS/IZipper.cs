/*
 * Wraps zip operations. It extracts an archive to a folder and builds one from a folder with a
 * chosen compression level and entry-name encoding. It also tests whether a path is a zip file.
 */
using System.IO.Compression;
using System.Text;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    public interface IZipper
    {
        void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName);
        void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory, Encoding entryNameEncoding);

        bool IsZipFile(string path);
    }
}

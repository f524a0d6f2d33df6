/*
 * A thin pass-through to ZipFile in System.IO.Compression for extracting and creating archives,
 * plus a test for whether a path is a zip archive. Exceptions from ZipFile reach the caller as
 * they are.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    internal sealed class Zipper : IZipper
    {
        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
        }

        public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory, Encoding entryNameEncoding)
        {
            ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName, compressionLevel, includeBaseDirectory, entryNameEncoding);
        }

        /// <summary>
        /// True only for an existing file that opens as a zip archive; a missing file or a folder
        /// is not one.
        /// </summary>
        public bool IsZipFile(string path)
        {
            // File.Exists is false for folders as well as for missing paths, so both return before
            // any attempt to open.
            if (!File.Exists(path))
            {
                return false;
            }

            try
            {
                // The archive is opened only to prove that it parses, and it is closed at once; no
                // entry is read.
                using (ZipFile.OpenRead(path))
                {
                    return true;
                }
            }
            catch (InvalidDataException)
            {
                // Only InvalidDataException counts as "not a zip"; other failures, such as denied
                // access, still propagate.
                return false;
            }
        }
    }
}

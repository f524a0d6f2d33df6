/*
 * Decorates another IZipper in the same way in each method: the inner call runs inside a try, and
 * on any exception an anonymous object naming the call's paths is attached before "throw;"
 * rethrows it with its stack trace intact. It holds only the inner zipper and adds nothing when
 * the call succeeds.
 */
using System;
using System.IO.Compression;
using System.Text;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    /// <summary>
    /// Adds the paths of a failed call to its exception as local arguments, which the error record
    /// then shows; the exception itself goes on unchanged.
    /// </summary>
    internal sealed class ErrorEnhancedZipper : IZipper
    {
        private readonly IZipper _proxy;

        public ErrorEnhancedZipper(IZipper proxy)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            _proxy = proxy;
        }

        public void ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            try
            {
                _proxy.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
            }
            catch (Exception e)
            {
                e.AttachLocalArguments(new { sourceArchiveFileName, destinationDirectoryName });
                throw;
            }
        }

        public void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel, bool includeBaseDirectory, Encoding entryNameEncoding)
        {
            try
            {
                _proxy.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName, compressionLevel, includeBaseDirectory, entryNameEncoding);
            }
            catch (Exception e)
            {
                // Compression level, base-directory flag and entry-name encoding are left out;
                // only the two paths are attached.
                e.AttachLocalArguments(new { sourceDirectoryName, destinationArchiveFileName });
                throw;
            }
        }

        public bool IsZipFile(string path)
        {
            try
            {
                return _proxy.IsZipFile(path);
            }
            catch (Exception e)
            {
                // With the Zipper in this document as the inner zipper, a missing file or non-zip
                // data returns false instead of throwing. Only other failures, such as a denied
                // open, reach this catch.
                e.AttachLocalArguments(new { path });
                throw;
            }
        }
    }
}

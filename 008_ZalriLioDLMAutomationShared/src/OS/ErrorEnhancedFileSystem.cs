/*
 * Wraps another file system and passes every call through to it unchanged. The only addition comes
 * on failure, when Call attaches an anonymous object of the call's arguments to the exception and
 * rethrows it. The generic Call holds the single try/catch, and the Action overload adapts void
 * members to it. Each member chooses which of its arguments go in: paths, flags, modes and search
 * patterns are included, while encodings are left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalriLio.DLMAutomation.Shared.Extensions;
using ZalriLio.Shared.OSAbstractions.File;

namespace ZalriLio.DLMAutomation.Shared.OS
{
    /// <summary>
    /// Adds the paths of a failed call to its exception as local arguments, which the error record
    /// then shows. The exception itself goes on unchanged, so callers still catch IOException,
    /// FileNotFoundException or UnauthorizedAccessException. File contents are never added.
    /// </summary>
    internal sealed class ErrorEnhancedFileSystem : IFileSystem
    {
        /// <summary>
        /// The inner file system that every member delegates to; this class holds no other state.
        /// </summary>
        private readonly IFileSystem _proxy;

        public ErrorEnhancedFileSystem(IFileSystem proxy)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            _proxy = proxy;
        }

        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            Call(() => _proxy.Copy(sourceFileName, destFileName, overwrite), new { sourceFileName, destFileName, overwrite });
        }

        public void CreateDirectory(string path)
        {
            Call(() => _proxy.CreateDirectory(path), new { path });
        }

        public void DeleteDirectory(string path, bool recursive)
        {
            Call(() => _proxy.DeleteDirectory(path, recursive), new { path, recursive });
        }

        public void DeleteFile(string path)
        {
            Call(() => _proxy.DeleteFile(path), new { path });
        }

        public bool DirectoryExists(string path)
        {
            return Call(() => _proxy.DirectoryExists(path), new { path });
        }

        public IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            // Only a failure raised while this call runs gets the arguments. If the inner file
            // system defers its work until the sequence is read, errors from that reading pass
            // through without them.
            return Call(() => _proxy.EnumerateDirectories(path, searchPattern, searchOption), new { path, searchPattern, searchOption });
        }

        public IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Call(() => _proxy.EnumerateFiles(path, searchPattern, searchOption), new { path, searchPattern, searchOption });
        }

        public bool FileExists(string path)
        {
            return Call(() => _proxy.FileExists(path), new { path });
        }

        public DateTime GetCreationTime(string path)
        {
            return Call(() => _proxy.GetCreationTime(path), new { path });
        }

        public string GetExtension(string path)
        {
            return Call(() => _proxy.GetExtension(path), new { path });
        }

        /// <summary>
        /// Takes no path, so there is nothing to attach and the call is not wrapped.
        /// </summary>
        public string GetRandomFileName()
        {
            return _proxy.GetRandomFileName();
        }

        public string GetTempPath()
        {
            return _proxy.GetTempPath();
        }

        public Stream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            // Mode, access and share go in as well, so a sharing or access failure shows what was
            // requested.
            return Call(() => _proxy.Open(path, mode, access, share), new { path, mode, access, share });
        }

        public byte[] ReadAllBytes(string path)
        {
            return Call(() => _proxy.ReadAllBytes(path), new { path });
        }

        public string ReadAllText(string path, Encoding encoding)
        {
            // Only the path goes in; the encoding is passed to the inner call but kept out of the
            // arguments.
            return Call(() => _proxy.ReadAllText(path, encoding), new { path });
        }

        public void WriteAllBytes(string path, byte[] bytes)
        {
            Call(() => _proxy.WriteAllBytes(path, bytes), new { path });
        }

        public void WriteAllText(string path, string contents, Encoding encoding)
        {
            Call(() => _proxy.WriteAllText(path, contents, encoding), new { path });
        }

        /// <summary>
        /// Lets void members use the generic overload's try/catch; the returned 0 is thrown away.
        /// </summary>
        private static void Call(Action call, object arguments)
        {
            Call(() =>
            {
                call();
                return 0;
            }, arguments);
        }

        private static T Call<T>(Func<T> call, object arguments)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                e.AttachLocalArguments(arguments);
                // "throw;" rather than "throw e;" keeps the original stack trace, and the
                // exception type stays the same for the callers' catch clauses.
                throw;
            }
        }
    }
}

/*
 * Helpers that read identity and location data from an assembly. The path helpers turn the
 * assembly's code base URI into a local file path, and Directory builds on FullLocalPath. The
 * metadata getters each read the first matching assembly attribute through FirstValueOrDefault.
 * When that attribute is missing they return null, except the file version, which falls back to
 * the assembly name's version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace ZalriLio.DLMAutomation.Shared.Extensions
{
    public static class AssemblyExtensions
    {
        public static string FullLocalPath(this Assembly assembly)
        {
            // The code base is a URI, so its path part is still percent-escaped and uses forward
            // slashes.
            var uri = new UriBuilder(assembly.CodeBase);
            // Unescaping turns sequences such as %20 back into spaces before the separators are
            // swapped for the platform's own.
            return Uri.UnescapeDataString(uri.Path).Replace('/', Path.DirectorySeparatorChar);
        }

        public static string Directory(this Assembly assembly)
        {
            return Path.GetDirectoryName(FullLocalPath(assembly));
        }

        /// <summary>
        /// Prefers AssemblyFileVersion. Without it, the version from the assembly name is
        /// returned.
        /// </summary>
        public static string GetFileVersion(this Assembly assembly)
        {
            // The null-coalescing fallback only fires when no AssemblyFileVersionAttribute is
            // present.
            return assembly.FirstValueOrDefault<AssemblyFileVersionAttribute, string>(attr => attr.Version) ??
                   assembly.GetName().Version.ToString();
        }

        public static string GetProductName(this Assembly assembly)
        {
            return assembly.FirstValueOrDefault<AssemblyProductAttribute, string>(attr => attr.Product);
        }

        public static string GetTitle(this Assembly assembly)
        {
            return assembly.FirstValueOrDefault<AssemblyTitleAttribute, string>(attr => attr.Title);
        }

        public static string GetCopyrightNotice(this Assembly assembly)
        {
            return assembly.FirstValueOrDefault<AssemblyCopyrightAttribute, string>(attr => attr.Copyright);
        }

    }
}

/*
 * Turns a project's AssemblyInfo.cs into a SemanticVersion by matching its AssemblyVersion
 * attribute with a regular expression. The semantic versioning strategy uses the result as the
 * project version.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    /// <summary>
    /// Reads the AssemblyVersion attribute of the folder's Properties\AssemblyInfo.cs; its first
    /// three parts give the version. No file or no attribute gives null.
    /// </summary>
    internal sealed class AssemblyVersionReader : IAssemblyVersionReader
    {
        /// <summary>
        /// Multiline lets ^ match at each line start, so the attribute may sit on any line, but
        /// only with whitespace before it. A line commented out with // does not match. The
        /// System.Reflection prefix, the Attribute suffix and the patch part are all optional.
        /// </summary>
        private static readonly Regex AssemblyVersionRegex = new Regex(
            @"^\s*\[\s*assembly\s*:\s*(?:System\.Reflection\.)?AssemblyVersion(?:Attribute)?\s*\(\s*""(?<major>\d+)\.(?<minor>\d+)(?:\.(?<patch>\d+))?",
            RegexOptions.Multiline);

        public SemanticVersion GetVersionFromAssemblyInfo(string folderPath)
        {
            var assemblyInfoPath = Path.Combine(folderPath, "Properties", "AssemblyInfo.cs");
            if (!File.Exists(assemblyInfoPath))
            {
                return null;
            }

            var match = AssemblyVersionRegex.Match(File.ReadAllText(assemblyInfoPath));
            if (!match.Success)
            {
                return null;
            }

            var patch = match.Groups["patch"].Success ? int.Parse(match.Groups["patch"].Value) : 0;
            return new SemanticVersion(int.Parse(match.Groups["major"].Value), int.Parse(match.Groups["minor"].Value), patch, null);
        }
    }
}

using System.Text.RegularExpressions;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    /// <summary>
    /// Parses folder names such as "1.1.0" or "1.2.1-MyRelease" into semantic versions.
    /// </summary>
    internal sealed class SemanticVersionParser : ISemanticVersionParser
    {
        private static readonly Regex SemanticVersionRegex = new Regex(
            @"^(?<major>0|[1-9]\d*)\.(?<minor>0|[1-9]\d*)\.(?<patch>0|[1-9]\d*)(?:-(?<pre>[0-9A-Za-z-]+(?:\.[0-9A-Za-z-]+)*))?$");

        public bool IsValidSemanticVersion(string version)
        {
            var match = SemanticVersionRegex.Match(version ?? string.Empty);
            return match.Success && int.TryParse(match.Groups["major"].Value, out _)
                && int.TryParse(match.Groups["minor"].Value, out _) && int.TryParse(match.Groups["patch"].Value, out _);
        }

        /// <exception cref="VersioningEngineException">version is not a valid semantic version</exception>
        public SemanticVersion Parse(string version)
        {
            if (!IsValidSemanticVersion(version))
            {
                throw new VersioningEngineException($"'{version}' is not a valid semantic version in the [major].[minor].[patch] format, eg. 1.1.1 or 1.2.0-MyVersion.");
            }

            var match = SemanticVersionRegex.Match(version);
            return new SemanticVersion(int.Parse(match.Groups["major"].Value), int.Parse(match.Groups["minor"].Value),
                int.Parse(match.Groups["patch"].Value), match.Groups["pre"].Value);
        }
    }
}

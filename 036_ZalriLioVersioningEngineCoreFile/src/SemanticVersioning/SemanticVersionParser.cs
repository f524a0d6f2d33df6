/*
 * Validates and parses version strings with one regular expression. IsValidSemanticVersion and
 * Parse both go through TryParse, so they always agree on what counts as a version.
 */
using System.Text.RegularExpressions;
using ZalriLio.Versioning.Engine.Api.Exceptions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    /// <summary>
    /// Parses folder names such as "1.1.0" or "1.2.1-MyRelease" into semantic versions.
    /// </summary>
    internal sealed class SemanticVersionParser : ISemanticVersionParser
    {
        /// <summary>
        /// The pattern is anchored at both ends, so "1.0" and "v1.0.0" fail. Leading zeros are
        /// refused in the three numbers, as in "01.0.0", but allowed in pre-release identifiers. A
        /// build suffix after '+' is not accepted.
        /// </summary>
        private static readonly Regex SemanticVersionRegex = new Regex(
            @"^(?<major>0|[1-9]\d*)\.(?<minor>0|[1-9]\d*)\.(?<patch>0|[1-9]\d*)(?:-(?<pre>[0-9A-Za-z-]+(?:\.[0-9A-Za-z-]+)*))?$");

        public bool IsValidSemanticVersion(string version)
        {
            return TryParse(version, out _);
        }

        /// <exception cref="VersioningEngineException">version is not a valid semantic version</exception>
        public SemanticVersion Parse(string version)
        {
            if (!TryParse(version, out var semanticVersion))
            {
                throw new VersioningEngineException($"'{version}' is not a valid semantic version in the [major].[minor].[patch] format, eg. 1.1.1 or 1.2.0-MyVersion.");
            }

            return semanticVersion;
        }

        private static bool TryParse(string version, out SemanticVersion semanticVersion)
        {
            semanticVersion = null;
            // Null is matched as an empty string, which fails, so null gives false instead of an
            // exception.
            var match = SemanticVersionRegex.Match(version ?? string.Empty);
            // int.TryParse rejects numbers the regex allows but int cannot hold, such as
            // 99999999999, so they fail instead of throwing.
            if (!match.Success || !int.TryParse(match.Groups["major"].Value, out var major)
                || !int.TryParse(match.Groups["minor"].Value, out var minor) || !int.TryParse(match.Groups["patch"].Value, out var patch))
            {
                return false;
            }

            // Without a label the pre group's value is empty, giving a release version.
            semanticVersion = new SemanticVersion(major, minor, patch, match.Groups["pre"].Value);
            return true;
        }
    }
}

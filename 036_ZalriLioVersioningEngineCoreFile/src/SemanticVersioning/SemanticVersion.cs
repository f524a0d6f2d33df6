/*
 * Holds a parsed version and gives it the total order used to sort version folders and to compare
 * the project version with the last migration. Major, minor and patch are compared as numbers,
 * then the pre-release label. Equals and GetHashCode follow the same comparison, so labels that
 * differ only in case are equal.
 */
using System;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    /// <summary>
    /// A [major].[minor].[patch] version with an optional pre-release label, ordered by semantic
    /// version precedence: a pre-release sorts before its release.
    /// </summary>
    public sealed class SemanticVersion : IMigrationVersion, IComparable<SemanticVersion>, IComparable
    {
        public SemanticVersion(int major, int minor, int patch, string preRelease)
        {
            Major = major;
            Minor = minor;
            Patch = patch;
            // Null becomes empty, which marks a release version. The assembly reader passes null
            // here, and the parser passes an empty group value.
            PreRelease = preRelease ?? string.Empty;
        }

        public int Major { get; }

        public int Minor { get; }

        public int Patch { get; }

        public string PreRelease { get; }

        public int CompareTo(SemanticVersion other)
        {
            // Any version sorts after null, so in ascending order a null comes first.
            if (other == null)
            {
                return 1;
            }

            var result = Major.CompareTo(other.Major);
            if (result == 0)
            {
                result = Minor.CompareTo(other.Minor);
            }
            if (result == 0)
            {
                result = Patch.CompareTo(other.Patch);
            }
            // Example: 1.2.0 against 1.10.0 compares minor 2 with 10 as numbers and gives -1,
            // whereas ordinal text order would put 1.10.0 first.
            return result != 0 ? result : ComparePreRelease(PreRelease, other.PreRelease);
        }

        public int CompareTo(object obj)
        {
            // An object that is not a SemanticVersion becomes null here, so it compares as lower
            // instead of throwing.
            return CompareTo(obj as SemanticVersion);
        }

        public override bool Equals(object obj)
        {
            return obj is SemanticVersion other && CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            // Upper-casing the label keeps the hash consistent with Equals, which ignores case:
            // 1.0.0-rc and 1.0.0-RC hash alike.
            return HashCode.Combine(Major, Minor, Patch, PreRelease.ToUpperInvariant());
        }

        public override string ToString()
        {
            return PreRelease.Length == 0 ? $"{Major}.{Minor}.{Patch}" : $"{Major}.{Minor}.{Patch}-{PreRelease}";
        }

        /// <summary>
        /// Dot-separated identifiers are compared in turn: numeric ones by value and before any
        /// alphanumeric one, the others case-insensitively; a shorter list of equal identifiers
        /// sorts first.
        /// </summary>
        private static int ComparePreRelease(string left, string right)
        {
            if (left.Length == 0 || right.Length == 0)
            {
                // An empty label is a release and ranks higher. Empty against "rc" gives 1 - 0 =
                // 1, and both empty gives 0.
                return (left.Length == 0 ? 1 : 0) - (right.Length == 0 ? 1 : 0);
            }

            var leftParts = left.Split('.');
            var rightParts = right.Split('.');
            for (var i = 0; i < Math.Min(leftParts.Length, rightParts.Length); i++)
            {
                var leftIsNumber = long.TryParse(leftParts[i], out var leftNumber);
                var rightIsNumber = long.TryParse(rightParts[i], out var rightNumber);
                // Example: "alpha.2" against "alpha.10" ties on alpha, then 2 < 10 numerically
                // gives -1. "1" against "beta" gives -1 because numbers come first.
                var result = leftIsNumber && rightIsNumber
                    ? leftNumber.CompareTo(rightNumber)
                    : leftIsNumber != rightIsNumber
                        ? (leftIsNumber ? -1 : 1)
                        : string.Compare(leftParts[i], rightParts[i], StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }
            // When all shared identifiers tie, the longer list ranks higher: "alpha" sorts before
            // "alpha.1".
            return leftParts.Length.CompareTo(rightParts.Length);
        }
    }
}

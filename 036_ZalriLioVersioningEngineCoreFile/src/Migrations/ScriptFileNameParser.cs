/*
 * Validates migration script names made of a digit prefix, optionally followed by an underscore,
 * hyphen or space and more text, then a sql ending, and extracts the prefix. For example,
 * "007_add_table.sql" gives prefix text "007", padded length 3 and prefix 7.
 */
using System.Text.RegularExpressions;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    internal sealed class ScriptFileNameParser : IScriptFileNameParser
    {
        private const string PrefixCaptureGroup = "prefix";
        private const string SeparatorRegex = @"[_\- ]";

        private readonly Regex _fileNameRegex = new Regex($@"^(?<{PrefixCaptureGroup}>\d+)(?:{SeparatorRegex}.+)?.sql$", RegexOptions.IgnoreCase);

        public bool IsValidFileName(string fileName)
        {
            return _fileNameRegex.IsMatch(fileName);
        }

        public int GetFilePrefixPaddedStringLength(string fileName)
        {
            // A name that does not match yields an empty group and so a length of 0.
            return GetFilePrefixString(fileName).Length;
        }

        public int? GetFilePrefix(string fileName)
        {
            // Returns null for a non-matching name or for a prefix too large for int, such as
            // eleven nines.
            return int.TryParse(GetFilePrefixString(fileName), out var prefix) ? prefix : (int?)null;
        }

        private string GetFilePrefixString(string fileName)
        {
            return _fileNameRegex.Match(fileName).Groups[PrefixCaptureGroup].Value;
        }
    }
}

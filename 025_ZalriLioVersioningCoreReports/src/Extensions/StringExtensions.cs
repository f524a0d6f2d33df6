/*
 * Escapes underscores for Markdown by putting a backslash before each one; every other character
 * passes through unchanged.
 */
namespace ZalriLio.Versioning.Core.Reports.Extensions
{
    public static class StringExtensions
    {
        public static string EscapeMarkdown(this string input)
        {
            return input.Replace("_", "\\_");
        }
    }
}

using System;

namespace ZalriLio.Versioning.Core.Infrastructure.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The first length characters, or the whole text when it is shorter.
        /// </summary>
        public static string Left(this string text, int length)
        {
            return text.Length <= length ? text : text.Substring(0, Math.Max(length, 0));
        }

        /// <summary>
        /// The text before the first occurrence of value, or the whole text when value is absent.
        /// </summary>
        public static string Before(this string text, string value)
        {
            var index = text.IndexOf(value, StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index);
        }

        /// <summary>
        /// The text after the first occurrence of value, or an empty string when value is absent.
        /// </summary>
        public static string After(this string text, string value)
        {
            var index = text.IndexOf(value, StringComparison.Ordinal);
            return index < 0 ? string.Empty : text.Substring(index + value.Length);
        }
    }
}

/*
 * Turns header XML into a T-SQL line comment followed by a GO batch separator, and supplies the
 * comment-prefix regex used to find such lines again.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    internal sealed class MigrationMetadataScriptHeaderWrapper : IMigrationMetadataScriptHeaderWrapper
    {
        /// <summary>
        /// ^ anchors to each line start only when the regex is built with the Multiline option.
        /// </summary>
        private const string TransactSqlCommentPrefixPattern = @"^\s*--\s*";

        public string WrapMetadataForInsertionIntoSqlScript(string metadata)
        {
            return $"-- {metadata}\r\nGO\r\n";
        }

        public string GetSqlScriptCommentPrefixRegexPattern()
        {
            return TransactSqlCommentPrefixPattern;
        }
    }
}

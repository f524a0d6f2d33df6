/*
 * Contract that wraps metadata for a SQL script and exposes a comment-prefix pattern.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface IMigrationMetadataScriptHeaderWrapper
    {
        string WrapMetadataForInsertionIntoSqlScript(string metadata);

        string GetSqlScriptCommentPrefixRegexPattern();
    }
}

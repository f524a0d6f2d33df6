/*
 * Contract supplying a regular-expression pattern string for migration metadata.
 */
namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface IMigrationMetadataRegexPatternProvider
    {
        string GetMigrationMetadataRegexPattern();
    }
}

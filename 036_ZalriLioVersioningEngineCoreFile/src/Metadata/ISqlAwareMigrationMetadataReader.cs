/*
 * Contract that reads MigrationMetadata from a script's SQL text, rather than from header strings
 * already taken out of it.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface ISqlAwareMigrationMetadataReader
    {
        MigrationMetadata ReadMigrationMetadata(string sql, DatabaseProjectSettings settings);
        MigrationMetadata ReadFirstMigrationMetadataContainingValidId(string sql, DatabaseProjectSettings settings);
    }
}

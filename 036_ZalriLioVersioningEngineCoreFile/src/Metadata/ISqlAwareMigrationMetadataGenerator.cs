/*
 * Contract that builds a migration header string from MigrationMetadata and settings, the
 * string-returning counterpart to the XmlDocument generator.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface ISqlAwareMigrationMetadataGenerator
    {
        string GenerateMigrationHeader(MigrationMetadata migrationMetadata, DatabaseProjectSettings settings);
    }
}

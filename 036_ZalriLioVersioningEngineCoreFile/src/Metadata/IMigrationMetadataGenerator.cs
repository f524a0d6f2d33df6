/*
 * Contract that renders a MigrationMetadata as an XmlDocument, with the project's
 * DatabaseProjectSettings passed in alongside it.
 */
using System.Xml;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface IMigrationMetadataGenerator
    {
        XmlDocument GenerateMigrationMetadataFileContents(MigrationMetadata migrationMetadata, DatabaseProjectSettings settings);
    }
}

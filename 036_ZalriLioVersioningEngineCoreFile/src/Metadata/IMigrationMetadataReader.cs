/*
 * Contract for parsing MigrationMetadata from header text: one method reads a single header, and
 * the other takes several headers and returns the first containing a valid ID.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface IMigrationMetadataReader
    {
        MigrationMetadata ReadMigrationMetadata(string headerContent, DatabaseProjectSettings settings);
        MigrationMetadata ReadFirstMigrationMetadataContainingValidId(IEnumerable<string> headerContents, DatabaseProjectSettings settings);
    }
}

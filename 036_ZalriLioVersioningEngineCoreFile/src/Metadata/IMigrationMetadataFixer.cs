/*
 * Contract for one operation that repairs migration metadata across a project's filesystem.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Metadata
{
    public interface IMigrationMetadataFixer
    {
        void FixMetadata(ProjectFileSystemInfo projectFileSystemInfo);
    }
}

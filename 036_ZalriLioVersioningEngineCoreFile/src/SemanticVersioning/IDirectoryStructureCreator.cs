/*
 * Contract that creates a subdirectory under the project's migrations folder and returns a path.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.SemanticVersioning
{
    public interface IDirectoryStructureCreator
    {
        string CreateMigrationsSubDirectory(ProjectFileSystemInfo projectFileSystemInfo, string subpath);
    }
}

/*
 * Contract that loads one deploy-once migration from a file path, given the project's filesystem
 * information and also a baseline folder path.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    public interface IDeployOnceMigrationLoader
    {
        DeployOnceMigration LoadMigrationFromDisk(
            string filePath,
            ProjectFileSystemInfo projectFileSystemInfo,
            string baselineFolderPath
        );
    }
}

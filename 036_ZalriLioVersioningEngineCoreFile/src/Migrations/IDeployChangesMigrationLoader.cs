/*
 * Contract that loads one deploy-changes migration from a file path, given the project's
 * filesystem information.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    public interface IDeployChangesMigrationLoader
    {
        DeployChangesMigration LoadMigrationFromDisk(
            string filePath,
            ProjectFileSystemInfo projectFileSystemInfo);
    }
}

/*
 * Pairs a project folder path with a set of database project settings. Both values are stored as
 * given and cannot be changed afterwards.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Api.Filesystem
{
    public sealed class ProjectFileSystemInfo
    {
        public string ProjectFolderPath { get; }

        public DatabaseProjectSettings DatabaseProjectSettings { get; }

        public ProjectFileSystemInfo(string projectFolderPath, DatabaseProjectSettings databaseProjectSettings)
        {
            ProjectFolderPath = projectFolderPath;
            DatabaseProjectSettings = databaseProjectSettings;
        }
    }
}

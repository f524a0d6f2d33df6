/*
 * Contract for writing a project's user settings to the given file path.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Api.Filesystem
{
    public interface IProjectUserSettingsUpdater
    {
        void UpdateProjectUserSettings(ProjectUserSettings projectUserSettings, string filePath);
    }
}

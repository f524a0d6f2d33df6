/*
 * Contract for writing database project settings to the given file path.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Api.Filesystem
{
    public interface ISettingsUpdater
    {
        void UpdateSettings(DatabaseProjectSettings settings, string filePath);
    }
}

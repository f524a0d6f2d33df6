/*
 * Contract for reading database project settings from a file path.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Api.Filesystem
{
    public interface ISettingsLoader
    {
        DatabaseProjectSettings LoadSettings(string filePath);
    }
}

/*
 * Contract that picks one IMigrationVersioningStrategy for a project from its
 * DatabaseProjectSettings.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Versioning
{
    public interface IMigrationVersioningStrategyFactory
    {
        IMigrationVersioningStrategy GetStrategy(DatabaseProjectSettings settings);
    }
}

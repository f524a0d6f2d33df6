/*
 * Picks the saving strategy that matches a project's DatabaseProjectSettings, for callers that
 * hold only the settings.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    public interface IMigrationSavingStrategyFactory
    {
        IMigrationSavingStrategy GetStrategy(DatabaseProjectSettings settings);
    }
}

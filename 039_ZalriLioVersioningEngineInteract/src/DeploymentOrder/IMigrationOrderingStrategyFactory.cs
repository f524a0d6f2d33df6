/*
 * Returns the ordering strategy chosen by a project's settings, so callers do not choose among
 * implementations themselves.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
    internal interface IMigrationOrderingStrategyFactory
    {
        IMigrationOrderingStrategy GetStrategy(DatabaseProjectSettings settings);
    }
}

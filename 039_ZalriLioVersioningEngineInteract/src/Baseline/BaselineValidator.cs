/*
 * Checks that a project with baselining switched on actually has at least one script marked as
 * baseline, and raises a configuration error otherwise. It is one of the IScriptsValidator
 * implementations that the container registers.
 */
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Baseline
{
    internal sealed class BaselineValidator : IScriptsValidator
    {
        public void Validate(ProjectFileSystemInfo projectFileSystemInfo, Scripts scripts)
        {
            var projectSettings = projectFileSystemInfo.DatabaseProjectSettings;
            // The check passes when baselining is off, or when any migration or programmable
            // object carries the Baseline flag. If both collections are empty, both Any calls are
            // false.
            if (projectSettings.BaseliningStrategy == Api.VersioningProject.Settings.BaseliningStrategy.None ||
                scripts.Migrations.Any(x => x.Baseline) || scripts.ProgrammableObjects.Any(x => x.Baseline))
            {
                return;
            }

            // This is reached only when baselining is on and nothing is flagged. FileBased reports
            // the configured BaselineUpToMigrationId; every other strategy gets the generic
            // message.
            throw new VersioningEngineConfigurationException(
                projectSettings.BaseliningStrategy == Api.VersioningProject.Settings.BaseliningStrategy.FileBased ?
                    $"Could not find the specified Migration '{projectSettings.BaselineUpToMigrationId}' to use as the baseline for this database" :
                    "Baselining enabled but no baseline migrations or programmable objects found");
        }
    }
}

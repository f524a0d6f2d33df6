/*
 * Maps two older settings onto the newer ordering and baselining settings in place, filling only
 * values that are still null so explicitly set newer values are kept. The property list names the
 * older entries to drop on update.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject.Settings
{
    using System.Collections.Generic;
    using ApiVersioningProject = ZalriLio.Versioning.Engine.Api.VersioningProject;

    internal sealed class MigrationOrderingPropertyHandler : ILegacyPropertyHandler
    {
        public IEnumerable<string> PropertiesToRemoveOnUpdate
        {
            get
            {
                // A new list is built on every read, so a caller changing it affects no later
                // read.
                return new List<string>
                {
                    "DeployOnceUseSemver",
                    "SemverInitialBaseline"
                };
            }
        }

        public void HandleLegacyPropertiesOnLoad(MsBuildDatabaseProjectSettings settings)
        {
            // Explicit ordering wins; otherwise DeployOnceUseSemver true gives SemanticVersioning,
            // false gives FileName, and null leaves ordering null.
            if (!settings.MigrationOrdering.HasValue)
            {
                if (settings.DeployOnceUseSemver.HasValue)
                {
                    settings.MigrationOrdering = settings.DeployOnceUseSemver.Value
                        ? ApiVersioningProject.Settings.MigrationOrderingStrategy.SemanticVersioning
                        : ApiVersioningProject.Settings.MigrationOrderingStrategy.FileName;
                }
            }

            if (settings.Baselining.HasValue)
                return;

            // Uses the ordering derived above: an unset ordering with SemverInitialBaseline true
            // still yields FolderBased, since null differs from FileName.
            if (settings.SemverInitialBaseline.HasValue && settings.SemverInitialBaseline.Value && settings.MigrationOrdering != ApiVersioningProject.Settings.MigrationOrderingStrategy.FileName)
            {
                settings.Baselining = ApiVersioningProject.Settings.BaseliningStrategy.FolderBased;
            }
            else if (!string.IsNullOrEmpty(settings.BaselineUpToMigrationId) && settings.MigrationOrdering == ApiVersioningProject.Settings.MigrationOrderingStrategy.FileName)
            {
                settings.Baselining = ApiVersioningProject.Settings.BaseliningStrategy.FileBased;
            }
        }
    }
}

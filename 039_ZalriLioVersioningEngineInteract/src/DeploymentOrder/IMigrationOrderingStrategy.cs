/*
 * Contract for the deployment order of migrations. Each implementation names its
 * MigrationOrderingStrategy and supplies a comparer over DeployOnceMigration scripts paired with
 * their file paths.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
    internal interface IMigrationOrderingStrategy
    {
        MigrationOrderingStrategy StrategyType { get; }
        IComparer<ChangeScriptWithFilePath<DeployOnceMigration>> GetMigrationComparer();
    }
}

/*
 * Supplies, from project settings, the comparer that orders programmable objects for deployment;
 * these are DeployChangesMigration scripts paired with file paths. Unlike migrations, no strategy
 * object sits in between.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder
{
    internal interface IProgrammableObjectComparerFactory
    {
        IComparer<ChangeScriptWithFilePath<DeployChangesMigration>> GetComparer(
            DatabaseProjectSettings databaseProjectSettings);
    }
}

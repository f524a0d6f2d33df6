/*
 * Declares how a package version string is derived from project settings and the last migration
 * version.
 */
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal interface IPackageVersionRetriever
    {
        string GetPackageVersionString(DatabaseProjectSettings settings, IMigrationVersion lastMigrationVersion);
    }
}

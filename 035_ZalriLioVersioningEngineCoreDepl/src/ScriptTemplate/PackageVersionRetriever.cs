using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ScriptTemplate
{
    internal sealed class PackageVersionRetriever : IPackageVersionRetriever
    {
        public string GetPackageVersionString(DatabaseProjectSettings settings, IMigrationVersion lastMigrationVersion)
        {
            var packageVersion = settings.DatabasePackageVersion;

            // The legacy default session setting is "0.0.0.0".
            // Legacy setting files will have this settings value explicitly in them.
            // SettingsLoader does not specify a default, so "0.0.0.0" is ignored here.
            return !"0.0.0.0".Equals(packageVersion)
                ? packageVersion
                : lastMigrationVersion?.ToString() ?? "(undefined)"; // Show undefined if package versions is 0.0.0.0 and no migrations exist.
        }
    }
}

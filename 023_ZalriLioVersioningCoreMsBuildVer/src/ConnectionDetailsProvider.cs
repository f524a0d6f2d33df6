/*
 * Builds SQL connection strings for a target database and its shadow copy from explicit parameters
 * and MSBuild project properties, and derives the shadow database name. Each connection method
 * tries its sources in a fixed order and returns the first that applies, or null when none does.
 * Boolean project flags are read through the retriever and count as false when missing or
 * unparseable.
 */
namespace ZalriLio.Versioning.Core.MsBuild.VersioningProject
{
    using System.IO;
    using System.Linq;

    internal sealed class ConnectionDetailsProvider : IConnectionDetailsProvider
    {
        public string GetShadowConnectionString(IProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters shadowParameters, DatabaseConnectionParameters targetParameters)
        {
            // For the shadow, an explicit connection string beats a server: the server is used
            // only when no connection string is given, the reverse of the target's order.
            if (string.IsNullOrEmpty(shadowParameters.ConnectionString) && !string.IsNullOrEmpty(shadowParameters.Server))
            {
                // An empty user name selects integrated security; otherwise the user name and
                // password go into the string as given. Pooling is off in both forms.
                if (string.IsNullOrEmpty(shadowParameters.UserName))
                {
                    return $"Data Source={shadowParameters.Server};Integrated Security=True;Pooling=False";
                }

                return $"Data Source={shadowParameters.Server};Integrated Security=False;Pooling=False;User ID={shadowParameters.UserName};Password={shadowParameters.Password}";
            }

            if (!string.IsNullOrEmpty(shadowParameters.ConnectionString))
            {
                return shadowParameters.ConnectionString;
            }

            // With neither server nor connection string, the shadow uses the default connection
            // pointed at the target's database when AlwaysUseDefaultConnectionForShadowDatabase is
            // true; failing that, when BuildingInsideVisualStudio is true, it reuses whatever the
            // target resolves to.
            if (GetMsBuildBoolean(projectPropertyRetriever, "AlwaysUseDefaultConnectionForShadowDatabase", false))
            {
                return GetDefaultConnectionString(projectPropertyRetriever, targetParameters.Database);
            }

            if (GetMsBuildBoolean(projectPropertyRetriever, "BuildingInsideVisualStudio", false))
            {
                return GetTargetConnectionString(projectPropertyRetriever, targetParameters);
            }

            return null;
        }

        public string GetTargetConnectionString(IProjectPropertyRetriever projectPropertyRetriever, DatabaseConnectionParameters targetParameters)
        {
            var buildingInsideVisualStudio = GetMsBuildBoolean(projectPropertyRetriever, "BuildingInsideVisualStudio", false);

            // if we have a server, then use that with credentials if provided
            if (!string.IsNullOrEmpty(targetParameters.Server))
            {
                // connect with Windows Authentication
                if (string.IsNullOrEmpty(targetParameters.UserName))
                {
                    return $"Data Source={targetParameters.Server};Integrated Security=True;Pooling=False";
                }

                // connect with username/password
                return $"Data Source={targetParameters.Server};Integrated Security=False;Pooling=False;User ID={targetParameters.UserName};Password={targetParameters.Password}";
            }

            if (!string.IsNullOrEmpty(targetParameters.ConnectionString))
            {
                return targetParameters.ConnectionString;
            }

            if (buildingInsideVisualStudio)
            {
                return GetDefaultConnectionString(projectPropertyRetriever, targetParameters.Database);
            }

            return null;
        }

        public string GetShadowDatabaseName(IProjectPropertyRetriever projectPropertyRetriever)
        {
            // Example: with no ShadowDatabase property, TargetDatabase "Sales Db" and OS user
            // "builder", the result is "Sales-Db_builder_SHADOW" after sanitising.
            var shadowDatabaseProperty = projectPropertyRetriever.GetPropertyEvaluatedValue("ShadowDatabase");
            var shadowDatabaseName = string.IsNullOrEmpty(shadowDatabaseProperty)
                                         ? $"{projectPropertyRetriever.GetPropertyEvaluatedValue("TargetDatabase")}_{System.Environment.UserName}_SHADOW"
                                         : shadowDatabaseProperty;
            return GetSafeDatabaseName(shadowDatabaseName);
        }

        private static bool GetMsBuildBoolean(IProjectPropertyRetriever projectPropertyRetriever, string propertyName, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts "true" or "false" in any case and fails on null, so an unset
            // property yields the default.
            if (!bool.TryParse(projectPropertyRetriever.GetPropertyEvaluatedValue(propertyName), out value))
            {
                return defaultValue;
            }

            return value;
        }

        private string GetDefaultConnectionString(IProjectPropertyRetriever projectPropertyRetriever, string databaseName)
        {
            // Only a null property value triggers the built-in fallback, whose catalog is the
            // given database name; an empty value is returned unchanged.
            return projectPropertyRetriever.GetPropertyEvaluatedValue("DefaultConnectionString")
                   ?? $"Data Source=(localdb)\\ProjectsV13;Initial Catalog={databaseName};Integrated Security=True;Pooling=False;Connect Timeout=30";
        }

        private static string GetSafeDatabaseName(string databaseName)
        {
            // Spaces and each character invalid in a file name on the current platform become '-',
            // e.g. "a/b c" gives "a-b-c".
            return Path.GetInvalidFileNameChars().Aggregate(
                databaseName
                    .Replace(' ', '-'),
                (current, c) => current.Replace(c, '-'));
        }
    }
}

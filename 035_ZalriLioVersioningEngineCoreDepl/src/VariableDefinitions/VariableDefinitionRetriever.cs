using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.VariableDefinitions
{
    /// <summary>
    /// Encapsulates the logic for figuring out the full set of variable definitions that
    /// we will present to the user in our extended PowerShell and SQL script templates.
    /// </summary>
    [SuppressMessage("ReSharper", "ClassNeverInstantiated.Global", Justification = "Instantiated implicitly by Autofac.")]
    internal sealed class VariableDefinitionRetriever : IVariableDefinitionRetriever
    {
        /// <summary>
        /// Case-sensitive strings used to retrieve the metadata from SqlCmd variables
        /// when defining variables in a script.
        /// </summary>
        private static class SqlCmdVariableNames
        {
            public const string DatabaseName = "DatabaseName";
            public const string ReleaseVersion = "ReleaseVersion";
            public const string ForceDeployWithoutBaseline = "ForceDeployWithoutBaseline";
            public const string DeployPath = "DeployPath";
            public const string DefaultFilePrefix = "DefaultFilePrefix";
            public const string DefaultDataPath = "DefaultDataPath";
            public const string DefaultLogPath = "DefaultLogPath";
            public const string DefaultBackupPath = "DefaultBackupPath";
        }

        // The names of the keys in the SqlCmd variable's metadata
        internal const string SqlCommandVariableValueKey = "Value";
        internal const string SqlCommandVariableDefaultValueKey = "DefaultValue";

        /// <summary>
        /// Every settings variable is marked mandatory. The key becomes the name, and the value
        /// comes from the item's metadata.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariableDefinitionsFromSettings(DatabaseProjectSettings settings)
        {
            return settings.SqlCmdVariable.Select(x => new VariableDefinition(
                x.Key,
                ReadValueFromSqlCmdVariableInSettings(x),
                mandatory: true));
        }

        /// <summary>
        /// The order is fixed: built-in variables, then the empty DeployPath and path defaults,
        /// then the settings variables. A settings variable with a built-in name, such as
        /// DatabaseName, appears twice. Each consumer decides which one wins.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariableDefinitions(string targetDatabaseName, DatabaseProjectSettings settings)
        {
            var variableDefinitions = GetVariableDefinitions(targetDatabaseName)
                .Concat(GetDefaultEnvironmentSpecificVariableDefinitions())
                .Concat(GetDefaultDatabasePathVariableDefinitions())
                .Concat(GetVariableDefinitionsFromSettings(settings));

            return variableDefinitions;
        }

        /// <summary>
        /// This overload has the same order as the one above, but it fills DeployPath and the three
        /// database paths with real values instead of empty strings.
        /// </summary>
        public IEnumerable<VariableDefinition> GetVariableDefinitions(
            string targetDatabaseName,
            DatabaseProjectSettings settings,
            DatabasePaths databasePaths,
            string deployPath)
        {
            var variableDefinitions = GetVariableDefinitions(targetDatabaseName)
                .Concat(GetEnvironmentSpecificVariableDefinitions(deployPath))
                .Concat(GetDatabasePathVariableDefinitions(databasePaths))
                .Concat(GetVariableDefinitionsFromSettings(settings));

            return variableDefinitions;
        }

        /// <remarks>
        /// The values of these variables aren't supplied up-front, they're defined in code in the Octo scripts
        /// to use the appropriate source (environment variables, octopus variables, defaults, etc.)
        /// </remarks>
        private static IEnumerable<VariableDefinition> GetVariableDefinitions(string targetDatabaseName)
        {
            // ReleaseVersion defaults to an empty string and ForceDeployWithoutBaseline defaults
            // to the text "False", not a bool. DefaultFilePrefix reuses the target database name
            // but is optional.
            return new List<VariableDefinition>
            {
                new VariableDefinition(SqlCmdVariableNames.DatabaseName, targetDatabaseName, mandatory: true),
                new VariableDefinition(SqlCmdVariableNames.ReleaseVersion, string.Empty, mandatory: true),
                new VariableDefinition(SqlCmdVariableNames.ForceDeployWithoutBaseline, "False", mandatory: true),
                new VariableDefinition(SqlCmdVariableNames.DefaultFilePrefix, targetDatabaseName, mandatory: false)
            };
        }

        private static IEnumerable<VariableDefinition> GetEnvironmentSpecificVariableDefinitions(string deployPath)
        {
            return new List<VariableDefinition>
            {
                new VariableDefinition(SqlCmdVariableNames.DeployPath, deployPath, mandatory: false)
            };
        }

        /// <summary>
        /// This keeps DeployPath in the set when no deploy path is known, so templates can still
        /// refer to it.
        /// </summary>
        private static IEnumerable<VariableDefinition> GetDefaultEnvironmentSpecificVariableDefinitions()
        {
            return new List<VariableDefinition>
            {
                new VariableDefinition(SqlCmdVariableNames.DeployPath, string.Empty, mandatory: false)
            };
        }

        /// <summary>
        /// Returns the variable definitions for the paths of the given database.
        /// </summary>
        private static IEnumerable<VariableDefinition> GetDatabasePathVariableDefinitions(DatabasePaths databasePaths)
        {
            return new List<VariableDefinition>
            {
                new VariableDefinition(SqlCmdVariableNames.DefaultDataPath, databasePaths.DefaultDataPath, mandatory: false),
                new VariableDefinition(SqlCmdVariableNames.DefaultLogPath, databasePaths.DefaultLogPath, mandatory: false),
                new VariableDefinition(SqlCmdVariableNames.DefaultBackupPath, databasePaths.DefaultBackupPath, mandatory: false)
            };
        }

        /// <summary>
        /// Returns the Variable Definitions for paths. The caller is expected to ensure that these
        /// have default values.
        /// </summary>
        private static IEnumerable<VariableDefinition> GetDefaultDatabasePathVariableDefinitions()
        {
            // These placeholders use the same names as GetDatabasePathVariableDefinitions. That
            // lets both overloads of GetVariableDefinitions expose the same set of variable names.
            return new List<VariableDefinition>
            {
                new VariableDefinition(SqlCmdVariableNames.DefaultDataPath, string.Empty, mandatory: false),
                new VariableDefinition(SqlCmdVariableNames.DefaultLogPath, string.Empty, mandatory: false),
                new VariableDefinition(SqlCmdVariableNames.DefaultBackupPath, string.Empty, mandatory: false)
            };
        }

        /// <summary>
        /// Gets the value from the metadata of the given Sql Cmd variable setting. This parses depending
        /// on how the SQL Cmd variable has been created and set values, so it being complicated is deliberate.
        /// </summary>
        /// <param name="item">The item from which to read the metadata</param>
        /// <returns>The value from the metadata of the given item.</returns>
        private static string ReadValueFromSqlCmdVariableInSettings(SettingsItem item)
        {
            var metadata = item.Metadata;

            // Missing keys become null, not empty, so the check below can tell "absent" apart from
            // "present but empty".
            var defaultVariableValue = metadata.ContainsKey(SqlCommandVariableDefaultValueKey)
                ? metadata[SqlCommandVariableDefaultValueKey]
                : null;

            var variableValue = metadata.ContainsKey(SqlCommandVariableValueKey)
                ? metadata[SqlCommandVariableValueKey]
                : null;

            // An empty or missing Value falls back to DefaultValue when there is one. Otherwise
            // the result is Value, or "" if it is absent, so this never returns null. Example:
            // Value "" and DefaultValue "x" gives "x". Value "" and no DefaultValue gives "".
            return string.IsNullOrEmpty(variableValue) && (defaultVariableValue != null)
                ? defaultVariableValue
                : (variableValue ?? "");
        }
    }
}

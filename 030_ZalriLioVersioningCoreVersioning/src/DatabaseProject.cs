/*
 * Holds the state of one database project: the settings, collation and sandbox and shadow
 * connection details fixed at construction, plus comparison results, scripts and migrations that
 * callers assign later. Folder paths and the SQL provider are recomputed from the settings on each
 * read. The programmable-object check reads the schema differences, so SandboxVsShadow must be
 * assigned before it is used.
 */
using System.IO;
using System.Linq;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Core.TransactSql;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.VersioningProject
{
    public class DatabaseProject : IDatabaseProject
    {
        /// <summary>
        /// Stores the arguments as given, with no null checks; SandboxVsShadow, Scripts and the
        /// other settable members stay null until assigned.
        /// </summary>
        public DatabaseProject(DirectoryInfo projectFolder, DatabaseConnectionInfo sandboxDatabaseProperties, DatabaseConnectionInfo shadowDatabaseProperties, DatabaseProjectSettings settings, string collation)
        {
            ProjectFolder = projectFolder;
            SandboxDatabaseProperties = sandboxDatabaseProperties;
            ShadowDatabaseProperties = shadowDatabaseProperties;
            Collation = collation;
            Settings = settings;
        }

        /// <summary>
        /// Held per project, so each project instance keeps its own comparison result.
        /// </summary>
        public IDataComparison SandboxVsShadowData { get; set; }

        public DatabaseProjectSettings Settings { get; }

        public IEnumerable<IMigration> BaselineMigrations { get; set; }

        public bool DidDataCompare { get; set; }

        public string Collation { get; }

        /// <summary>
        /// Resolved from the provider name in Settings.DSP on every read rather than cached.
        /// </summary>
        public SqlDsp SqlDsp => SqlDspProvider.GetSqlDspFromSchemaProviderName(Settings.DSP);

        public DirectoryInfo ProjectFolder { get; set; }

        /// <summary>
        /// The deploy-change and schema-model folders below all sit under this parent of
        /// ProjectFolder, so reassigning ProjectFolder moves them too.
        /// </summary>
        public DirectoryInfo ProjectRootFolder => ProjectFolder.Parent;

        public DatabaseConnectionInfo SandboxDatabaseProperties { get; }

        public DatabaseConnectionInfo ShadowDatabaseProperties { get; }

        public IDatabaseDifferences SandboxVsShadow { get; set; }

        public Scripts Scripts { get; set; }

        /// <summary>
        /// Builds a new DirectoryInfo from the full path on every read, so callers never share one
        /// instance.
        /// </summary>
        public DirectoryInfo DeployChangesDirectory => new DirectoryInfo(this.Settings.GetDeployChangesSubFolder(this.ProjectRootFolder).FullName);

        public DirectoryInfo DeployChangesUnsupportedDirectory => new DirectoryInfo(this.Settings.GetDeployChangesUnsupportedSubFolder(this.ProjectRootFolder).FullName);

        public DirectoryInfo SchemaModelDirectory => new DirectoryInfo(this.Settings.GetSchemaModelSubFolder(this.ProjectRootFolder).FullName);

        public DateTime? LastObjectModification { get; set; }

        /// <summary>
        /// True when at least one difference is not Identical and its object type is listed in
        /// DeployChangesImportObjectTypes; a set holding only Identical differences gives false.
        /// </summary>
        public bool AnyProgrammableObjectsInSandbox => SandboxVsShadow.Any(difference =>
            difference.Type != DatabaseDifferenceType.Identical && Settings.DeployChangesImportObjectTypes.Contains(difference.ObjectType));
    }
}

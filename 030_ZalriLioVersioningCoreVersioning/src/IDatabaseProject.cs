/*
 * Declares the project state that the versioning code works on: read-only settings, collation and
 * connection details, plus settable comparison results, migrations, scripts and timestamps that
 * callers assign.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProject
{
    public interface IDatabaseProject
    {
        DatabaseProjectSettings Settings { get; }

        IEnumerable<IMigration> BaselineMigrations { get; set; }

        bool DidDataCompare { get; set; }

        string Collation { get; }

        SqlDsp SqlDsp { get; }

        /// <summary>
        /// Settable, unlike the root and subfolder members, which DatabaseProject derives from it
        /// on each read.
        /// </summary>
        DirectoryInfo ProjectFolder { get; set; }

        DirectoryInfo ProjectRootFolder { get; }

        DatabaseConnectionInfo SandboxDatabaseProperties { get; }

        DatabaseConnectionInfo ShadowDatabaseProperties { get; }

        IDatabaseDifferences SandboxVsShadow { get; set; }

        IDataComparison SandboxVsShadowData { get; set; }

        Scripts Scripts { get; set; }

        DirectoryInfo DeployChangesDirectory { get; }

        DirectoryInfo DeployChangesUnsupportedDirectory { get; }

        DirectoryInfo SchemaModelDirectory { get; }

        DateTime? LastObjectModification { get; set; }

        /// <summary>
        /// In DatabaseProject this reads SandboxVsShadow, so that must be set before this is
        /// queried.
        /// </summary>
        bool AnyProgrammableObjectsInSandbox { get; }
    }
}

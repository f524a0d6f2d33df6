/*
 * Declares the contract that decides which baseline a target database is compared against. It
 * returns both the chosen source and the matching migration sets.
 */
using System;
using System.Collections.Generic;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using Exception = System.Exception;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    /// <summary>
    /// The kind of baseline picked for the target database; Unknown and None are separate results
    /// that callers can tell apart.
    /// </summary>
    public enum BaselineSource
    {
        None,
        Tip,
        LastDeployed,
        Pending,
        Unknown
    }

    public interface IBaselineStatusProvider
    {
        /// <summary>
        /// Returns the baseline kind directly and fills two out collections, the baseline
        /// migrations and the unapplied ones, which callers read after the call.
        /// </summary>
        BaselineSource GetBaselineForTargetDatabase(
            Scripts scripts,
            IDatabaseProject databaseProject,
            DatabaseConnectionInfo connProperties,
            out IReadOnlyCollection<IMigration> baselineMigrations,
            out IReadOnlyCollection<IMigration> unappliedMigrations
            );
    }
}

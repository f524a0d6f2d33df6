/*
 * Declares how far the migration log has been set up on a target database, and the contract that
 * finds this out.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState
{
    /// <summary>
    /// Ordered from least set up to most; the retriever checks for each stage in this same order.
    /// </summary>
    public enum MigrationLogCreationState
    {
        NoDatabase,
        NoTable,
        EmptyTable,
        PopulatedTable
    }

    public interface IMigrationLogCreationStateRetriever
    {
        MigrationLogCreationState GetMigrationLogCreationState(
            IDatabaseConnectionStrategy databaseConnectionStrategy,
            DatabaseProjectSettings databaseProjectSettings
        );
    }
}

/*
 * Tells whether the project's sandbox database has deployments pending. It builds a connection
 * strategy for the sandbox and reads the migration log creation state through it. It then asks the
 * unapplied migration provider to classify the deployment, and only the deploy type it reports is
 * used.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class SandboxDeployStatusProvider : ISandboxDeployStatusProvider
    {
        private readonly IDatabaseConnectionStrategyFactory _databaseConnectionStrategyFactory;
        private readonly IMigrationLogCreationStateRetriever _migrationLogCreationStateRetriever;
        private readonly IUnappliedMigrationProvider _unappliedMigrationProvider;

        public SandboxDeployStatusProvider(IDatabaseConnectionStrategyFactory databaseConnectionStrategyFactory,
            IMigrationLogCreationStateRetriever migrationLogCreationStateRetriever,
            IUnappliedMigrationProvider unappliedMigrationProvider)
        {
            _databaseConnectionStrategyFactory = databaseConnectionStrategyFactory;
            _migrationLogCreationStateRetriever = migrationLogCreationStateRetriever;
            _unappliedMigrationProvider = unappliedMigrationProvider;
        }

        public bool IsSandboxDeployPending(IDatabaseProject databaseProject)
        {
            var sandboxProperties = databaseProject.SandboxDatabaseProperties;
            // A project without sandbox properties has nowhere to deploy to, so nothing is
            // pending.
            if (sandboxProperties == null)
                return false;

            var connectionStrategy = _databaseConnectionStrategyFactory.Create(sandboxProperties);
            var migrationLogCreationState = _migrationLogCreationStateRetriever.GetMigrationLogCreationState(connectionStrategy, databaseProject.Settings);

            // The returned list is ignored; any deploy type other than None counts as pending.
            _unappliedMigrationProvider.GetUnappliedMigrations(databaseProject.Scripts, sandboxProperties, databaseProject.Settings, null, migrationLogCreationState, out var deployType);

            return deployType != DeployType.None;
        }
    }
}

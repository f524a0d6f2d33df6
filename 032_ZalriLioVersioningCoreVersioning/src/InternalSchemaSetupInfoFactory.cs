/*
 * Gathers the setup work the tool's own schema needs on a target: whether the migration log table
 * must be created or upgraded, whether the snapshot table must be created, and the internal schema
 * description from the settings. The connection strategy's existence flag decides whether the two
 * table retrievers are queried at all. The results are packed with the auto-create flag into one
 * InternalSchemaSetupInfo.
 */
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Engine.Api.DatabaseInteraction;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
    internal sealed class InternalSchemaSetupInfoFactory : IInternalSchemaSetupInfoFactory
    {
        private readonly ISnapshotTableInfoRetriever _snapshotTableInfoRetriever;
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
        private readonly Engine.Core.DatabaseInteraction.InternalSchema.IInternalSchemaInfoRetriever _internalSchemaInfoRetriever;

        public InternalSchemaSetupInfoFactory(ISnapshotTableInfoRetriever snapshotTableInfoRetriever,
            IMigrationTableInfoRetriever migrationTableInfoRetriever,
            Engine.Core.DatabaseInteraction.InternalSchema.IInternalSchemaInfoRetriever internalSchemaInfoRetriever)
        {
            _snapshotTableInfoRetriever = snapshotTableInfoRetriever;
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
            _internalSchemaInfoRetriever = internalSchemaInfoRetriever;
        }

        public InternalSchemaSetupInfo Create(IDatabaseConnectionStrategy connectionStrategy,
            DatabaseProjectSettings settings,
            bool autoCreateDatabase)
        {
            var databaseExists = connectionStrategy.DatabaseExists;
            var connProperties = connectionStrategy.DatabaseConnectionInfo;

            // When the database is absent the || short-circuits, so no query runs against it and
            // an upgrade is assumed needed. An absent table also reports as requiring upgrade.
            var migrationTableRequiresUpgrade = !databaseExists
                || _migrationTableInfoRetriever.DoesMigrationTableRequireUpgrade(connProperties,
                    settings.MigrationLogSchemaName);

            // The flag is inverted existence: true means the snapshot table must be created, which
            // is also assumed when there is no database.
            var createSnapshotTable = !databaseExists
                || !_snapshotTableInfoRetriever.DoesSnapshotTableExist(connProperties,
                    settings.MigrationLogSchemaName);

            var internalSchemaInfo = _internalSchemaInfoRetriever.GetInternalSchemaInfo(settings);

            return new InternalSchemaSetupInfo(autoCreateDatabase,
                migrationTableRequiresUpgrade,
                createSnapshotTable,
                internalSchemaInfo);
        }
    }
}

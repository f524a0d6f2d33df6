/*
 * Carries the setup choices for the internal schema: whether to create the database automatically,
 * and whether to create the migration log and snapshot tables. It also holds the
 * InternalSchemaInfo that names them, with every value stored as passed.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class InternalSchemaSetupInfo
    {
        public InternalSchemaSetupInfo(bool autoCreateDatabase, bool createMigrationLogTable, bool createSnapshotTable, InternalSchemaInfo internalSchemaInfo)
        {
            AutoCreateDatabase = autoCreateDatabase;
            CreateMigrationLogTable = createMigrationLogTable;
            CreateSnapshotTable = createSnapshotTable;
            InternalSchemaInfo = internalSchemaInfo;
        }

        public bool AutoCreateDatabase { get; }

        public bool CreateMigrationLogTable { get; }

        public bool CreateSnapshotTable { get; }

        public InternalSchemaInfo InternalSchemaInfo { get; }
    }
}

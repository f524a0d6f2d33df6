/*
 * Bundles the name holders for the migration log table, the migration view and the snapshot table
 * with the schema that contains them. A flag records whether that schema is the default one.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public class InternalSchemaInfo
    {
        public MigrationLogInfo MigrationLogInfo { get; }

        public MigrationViewInfo MigrationViewInfo { get; }

        public SchemaSnapshotInfo SchemaSnapshotInfo { get; }

        public string SchemaName { get; }

        public bool DefaultSchema { get; }

        /// <summary>
        /// Defaults to the dbo schema, flagged as the default schema, with a new name holder for
        /// the log, the view and the snapshot.
        /// </summary>
        public InternalSchemaInfo()
        {
            this.MigrationLogInfo = new MigrationLogInfo();
            this.MigrationViewInfo = new MigrationViewInfo();
            this.SchemaSnapshotInfo = new SchemaSnapshotInfo();
            SchemaName = "dbo";
            DefaultSchema = true;
        }

        /// <summary>
        /// Stores all five values as passed, with no checks.
        /// </summary>
        public InternalSchemaInfo(MigrationLogInfo migrationLogInfo, MigrationViewInfo migrationViewInfo, SchemaSnapshotInfo schemaSnapshotInfo, string schemaName, bool defaultSchema)
        {
            this.MigrationLogInfo = migrationLogInfo;
            this.MigrationViewInfo = migrationViewInfo;
            this.SchemaSnapshotInfo = schemaSnapshotInfo;
            SchemaName = schemaName;
            DefaultSchema = defaultSchema;
        }
    }
}

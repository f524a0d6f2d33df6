/*
 * Exposes a filter path plus the schema, table and view names of the internal migration and
 * snapshot objects.
 */
namespace ZalriLio.Versioning.Engine.Api
{
    public interface IComparisonFilterSettings
    {
        string FilterPath { get; }

        string InternalObjMigrationLogSchemaName { get; }

        string InternalObjMigrationTableName { get; }

        string InternalObjMigrationViewName { get; }

        string InternalObjSnapshotTableName { get; }
    }
}

/*
 * Pairs the fixed schema snapshot table name with its column names, built once per instance.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class SchemaSnapshotInfo
    {
        public string TableName
        {
            get { return "__SchemaSnapshot"; }
        }

        public SchemaSnapshotColumns Columns { get; } = new SchemaSnapshotColumns();
    }
}

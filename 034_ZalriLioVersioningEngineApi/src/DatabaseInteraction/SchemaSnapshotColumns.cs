/*
 * Returns the two fixed column names, Snapshot and LastUpdateDate, which SchemaSnapshotInfo pairs
 * with the snapshot table.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class SchemaSnapshotColumns
    {
        public string Snapshot
        {
            get{ return "Snapshot"; }
        }

        public string LastUpdateDate
        {
            get{ return "LastUpdateDate"; }
        }
    }
}

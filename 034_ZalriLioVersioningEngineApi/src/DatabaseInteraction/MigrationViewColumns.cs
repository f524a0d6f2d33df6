/*
 * Returns the two fixed column names, migration id and script checksum, for the migration view.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class MigrationViewColumns
    {
        public string Id
        {
            get { return "migration_id"; }
        }

        public string Checksum
        {
            get { return "script_checksum"; }
        }
    }
}

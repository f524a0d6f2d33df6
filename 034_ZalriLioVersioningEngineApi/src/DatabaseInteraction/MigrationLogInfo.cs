/*
 * Pairs the fixed migration log table name with its column names, created once per instance.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class MigrationLogInfo
    {
        public string TableName
        {
            get { return "__MigrationLog"; }
        }

        public MigrationLogColumns Columns { get; } = new MigrationLogColumns();
    }
}

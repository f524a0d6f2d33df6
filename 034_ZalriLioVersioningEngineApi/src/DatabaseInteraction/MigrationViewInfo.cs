/*
 * Pairs the fixed name of the current migration log view with its column names, built once per
 * instance.
 */
namespace ZalriLio.Versioning.Engine.Api.DatabaseInteraction
{
    public sealed class MigrationViewInfo
    {
        public string Name
        {
            get { return "__MigrationLogCurrent"; }
        }

        public MigrationViewColumns Columns { get; } = new MigrationViewColumns();
    }
}

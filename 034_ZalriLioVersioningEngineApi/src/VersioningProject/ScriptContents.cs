/*
 * Pairs a script's raw SQL with a checksum string, both fixed at construction. The checksum is
 * passed in, not computed here.
 */
namespace ZalriLio.Versioning.Engine.Api.VersioningProject
{
    public sealed class ScriptContents
    {
#pragma warning disable CA1034
        public string RawSql { get; }

        public string Checksum { get; }
#pragma warning restore CA1034

        public ScriptContents(string rawSql, string checksum)
        {
            RawSql = rawSql;
            Checksum = checksum;
        }
    }
}

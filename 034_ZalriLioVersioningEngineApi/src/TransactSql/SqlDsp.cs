/*
 * Lists target SQL platforms with explicit numbers; no member has the value 5.
 */
namespace ZalriLio.Versioning.Engine.Api.TransactSql
{
    public enum SqlDsp
    {
        SqlAzure = 1,
        Sql100 = 2,
        Sql110 = 3,
        Sql120 = 4,
        Sql130 = 6,
        Sql140 = 7
    }
}

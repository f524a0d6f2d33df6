/*
 * Declares a mapping from a SqlDsp value to the corresponding ScriptDom SqlVersion.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    public interface ISqlVersionRetriever
    {
        SqlVersion GetSqlVersion(SqlDsp sqlDsp);
    }
}

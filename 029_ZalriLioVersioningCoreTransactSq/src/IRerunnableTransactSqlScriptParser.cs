/*
 * Declares one operation that reads T-SQL text for a given SqlDsp and returns a bool plus a
 * rewritten TSqlScript.
 */
using System.IO;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public interface IRerunnableTransactSqlScriptParser
    {
        bool MakeScriptRerunnable(TextReader reader, SqlDsp sqlDsp, bool createIfNotExists, out TSqlScript changedObject);
    }
}

/*
 * Declares ways to turn a ScriptDom fragment into T-SQL text: as a string, optionally generated
 * for a given SqlDsp, or written to a file or TextWriter.
 */
using System.IO;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public interface ITransactSqlWriter
    {
        string WriteFragmentToString(TSqlFragment fragment, SqlDsp sqlDsp);
        string WriteFragmentToString(TSqlFragment fragment);
        void WriteFragmentToFile(TSqlFragment fragment, FileInfo migrationFile);
        void WriteFragmentToStream(TSqlFragment fragment, TextWriter writer);
    }
}

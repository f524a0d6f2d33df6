/*
 * Declares ScriptDom parsing for a given SqlDsp: whole scripts from a TextReader or a string, and
 * condition SQL into a BooleanExpression.
 */
using System.IO;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing
{
    public interface ITransactSqlScriptParser
    {
        TSqlScript ParseScriptFragment(TextReader reader, SqlDsp sqlDsp);
        TSqlScript ParseScript(string scriptText, SqlDsp sqlDsp);
        BooleanExpression ParseConditionSql(string conditionSql, SqlDsp sqlDsp);
    }
}

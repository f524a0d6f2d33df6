/*
 * Declares two methods that each return a ScriptDom SqlScriptGenerator for a given SqlDsp; one
 * name mentions options.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    public interface IScriptGeneratorFactory
    {
        SqlScriptGenerator GetSqlScriptGeneratorWithOptions(SqlDsp sqlDsp);
        SqlScriptGenerator GetScriptGenerator(SqlDsp sqlDsp);
    }
}

/*
 * Declares a void check of a parsed TSqlScript against a given database name.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public interface IUseStatementValidator
    {
        void Validate(string databaseName, TSqlScript script);
    }
}

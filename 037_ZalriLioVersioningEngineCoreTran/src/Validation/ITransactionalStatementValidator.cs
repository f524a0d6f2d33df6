/*
 * Declares a void check over the transactional statements found in a parsed TSqlScript.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public interface ITransactionalStatementValidator
    {
        void ValidateTransactionalStatements(TSqlScript script);
    }
}

/*
 * Rejects scripts that would interfere with an engine-managed transaction by throwing
 * SqlParsingException. Only the top-level statements of each batch are inspected, so transaction
 * statements nested inside a TRY/CATCH block are not matched.
 */
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class TransactionalStatementValidator: ITransactionalStatementValidator
    {
        public void ValidateTransactionalStatements(TSqlScript script)
        {
            // Any SET statement whose option flags include XACT_ABORT is rejected, whether it
            // turns the option on or off. This check runs first, so a script that fails both
            // checks reports this message.
            if(script.Batches.Any(c=>c.Statements.Where(y=>y is PredicateSetStatement).Cast<PredicateSetStatement>().Any(x=>x.Options.HasFlag(SetOptions.XactAbort))))
            {
                throw new SqlParsingException("Usage of SET XACT_ABORT predicate statement is only permitted when handling transactions manually within your script (<Migration ID=\"(guid)\" TransactionHandling=\"Custom\" />).");
            }

            if (script.Batches.Any(c => c.Statements.Any(y => y is BeginTransactionStatement || y is CommitTransactionStatement || y is RollbackTransactionStatement)))
            {
                throw new SqlParsingException("Usage of Transaction statements is only permitted within a TRY/CATCH block, or when handling transactions manually within your script (<Migration ID=\"(guid)\" TransactionHandling=\"Custom\" />).");
            }
        }
    }
}

/*
 * Builds ScriptDom Identifier nodes by setting only Value and QuoteType; for example value dbo
 * with QuoteType.SquareBracket renders as [dbo].
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Core.TransactSql
{
    internal sealed class TransactSqlStatementFactory : ITransactSqlStatementFactory
    {
        public Identifier CreateIdentifier(string value, QuoteType quoteType)
        {
            return new Identifier
                {
                    Value = value,
                    QuoteType = quoteType
                };
        }
    }
}

/*
 * Declares a factory that builds ScriptDom Identifier nodes from a value and quote type.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public interface ITransactSqlStatementFactory
    {
        Identifier CreateIdentifier(string value, QuoteType quoteType);
    }
}

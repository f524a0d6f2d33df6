/*
 * Holds the two collaborators of the rerunnable-script parser, a script parser and a writer, and a
 * helper that picks the first real statement out of a parsed script, skipping the SET option
 * statements that scripts often begin with.
 */
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public sealed partial class RerunnableTransactSqlScriptParser : IRerunnableTransactSqlScriptParser
    {
        private readonly ITransactSqlScriptParser _transactSqlScriptParser;
        private readonly ITransactSqlWriter _transactSqlWriter;

        public RerunnableTransactSqlScriptParser(ITransactSqlScriptParser transactSqlScriptParser, ITransactSqlWriter transactSqlWriter)
        {
            _transactSqlScriptParser = transactSqlScriptParser;
            _transactSqlWriter = transactSqlWriter;
        }

        /// <summary>
        /// Walks batches in order and returns the first statement that is not a
        /// PredicateSetStatement (SET ANSI_NULLS, SET QUOTED_IDENTIFIER and the like), so for SET
        /// ANSI_NULLS ON followed by CREATE PROCEDURE it yields the CREATE PROCEDURE; returns null
        /// for a script with no batches or one holding only such SET statements.
        /// </summary>
        private static TSqlStatement _getFirstObjectStatement(TSqlScript script)
        {
            if (script.Batches.Count == 0)
            {
                return null;
            }

            return script.Batches
                .SelectMany(c => c.Statements, (c, y) => new { c, y })
                .Where(c => !(c.y is PredicateSetStatement))
                .Select(c => c.y)
                .FirstOrDefault();
        }
    }
}

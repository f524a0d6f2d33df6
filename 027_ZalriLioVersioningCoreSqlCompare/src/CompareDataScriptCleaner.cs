/*
 * Removes transaction control, certain session SET options, USE statements and repeated GO
 * separators from a T-SQL script, then puts a GO before each PRINT and writes the script back out.
 * CleanupSql parses the text, runs the removal pass and the GO insertion, and hands the edited
 * tree to the writer. The removal helpers do not delete anything directly: they gather tokens into
 * a list, and the script's token stream is then replaced by its set difference with that list. All
 * statement-based gathering happens before the stream is first replaced, because statement and
 * batch token indices point into the stream as parsed; the later GO passes work on the token
 * stream alone.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Core.TransactSql;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

#endregion

namespace ZalriLio.Versioning.Core.SqlCompare
{
    /// <summary>
    /// Edits scripts purely at the token level; the syntax tree is used only to find which token
    /// ranges to drop.
    /// </summary>
    internal sealed class CompareDataScriptCleaner : ICompareDataScriptCleaner
    {
        public CompareDataScriptCleaner(ITransactSqlScriptParser transactSqlScriptParser, ITransactSqlWriter transactSqlWriter)
        {
            _transactSqlScriptParser = transactSqlScriptParser;
            _transactSqlWriter = transactSqlWriter;
        }

        /// <summary>
        /// Both suppliers are called exactly once, and the reader is disposed before the writer is
        /// opened, so they may point at the same file.
        /// </summary>
        public void CleanupSql(Func<TextReader> readerSupplier, Func<TextWriter> writerSupplier, SqlDsp sqlDsp)
        {
            TSqlScript parsedScript;
            using (var reader = readerSupplier())
            {
                parsedScript = _transactSqlScriptParser.ParseScriptFragment(reader, sqlDsp);
            }

            // A script with no token stream is treated as a parse failure and stops the sync with
            // an error meant for the user.
            if (parsedScript.ScriptTokenStream == null)
            {
                throw new VersioningEngineException("The generated script contained one or more invalid T-SQL statement(s). Please try de-selecting one or more objects from the change list and attempt to synchronize again.");
            }

            // Order matters: removal must run before GO insertion, or the redundant-GO pass would
            // also strip the GO tokens added before PRINT statements.
            _parseZalriLioGeneratedScript(parsedScript);
            _addMissingGoStatements(parsedScript);

            using (var writer = writerSupplier())
            {
                _transactSqlWriter.WriteFragmentToStream(parsedScript, writer);
            }
        }

        /// <summary>
        /// An empty script returns early, and its token stream is left untouched.
        /// </summary>
        private static void _parseZalriLioGeneratedScript(TSqlScript script)
        {
            // if the script is empty we don't have to process it, we could even end up running into exceptions
            if (script.Batches.Count == 0)
                return;

            // remove all BEGIN|COMMIT|ROLLBACK TRANSACTION statements
            // or SETs that only make sense inside a transaction block
            IList<TSqlParserToken> tokenList = new List<TSqlParserToken>();

            // a special case happens when we find these following statements contained in an IF block
            // in this case we just need to remove the entire IF block
            _cleanupTransactionHandling(script, tokenList);
            // Except treats the list as a set, so a token gathered twice (for example a BEGIN
            // TRANSACTION that is also the THEN branch of a removed IF) is handled without error.
            script.ScriptTokenStream = script.ScriptTokenStream.Except(tokenList).ToList();

            //  subsequent GO statements must be removed too
            IList<TSqlParserToken> tokenListPost = new List<TSqlParserToken>();
            // Must run on the already-reduced stream so that GOs left next to each other by the
            // removals are detected.
            _cleanupRedundantGoStatements(script, tokenListPost);
            script.ScriptTokenStream = script.ScriptTokenStream.Except(tokenListPost).ToList();
        }

        /// <summary>
        /// Only top-level statements of each batch are examined, apart from the THEN branch of a
        /// top-level IF. Nested statements deeper than that are kept.
        /// </summary>
        private static void _cleanupTransactionHandling(TSqlScript script, IList<TSqlParserToken> tokenList)
        {
            //  find all BEGIN|COMMIT|ROLLBACK TRANSACTION and remove them
            var beginCommitRollbackStatements = (from batch in script.Batches
                                                from stmt in batch.Statements
                                                where stmt is BeginTransactionStatement || stmt is CommitTransactionStatement || stmt is RollbackTransactionStatement
                                                select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in beginCommitRollbackStatements)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }

            // find IF statements containing begin|commit|rollback transaction statements
            var ifCstatementsContainingBeginCommitRollbackStatementAsThenStatement = (from batch in script.Batches
                                                from stmt in batch.Statements
                                                where stmt is IfStatement
                                                      && (((IfStatement)stmt).ThenStatement is BeginTransactionStatement
                                                      || ((IfStatement)stmt).ThenStatement is CommitTransactionStatement
                                                      || ((IfStatement)stmt).ThenStatement is RollbackTransactionStatement)
                                                select new { XactStmt = stmt, XactBatch = batch }).ToArray();
            
            // The whole IF is dropped, condition and any ELSE branch included, not just its THEN
            // part.
            foreach (var bcrv in ifCstatementsContainingBeginCommitRollbackStatementAsThenStatement)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }

            // A SET matches if its options include NOEXEC or XACT_ABORT, even when it sets other
            // options too.
            var setNoExecAndXactAbortStatements = (from batch in script.Batches
                                              from stmt in batch.Statements
                                              where stmt is PredicateSetStatement && (((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.NoExec) || ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.XactAbort))
                                              select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in setNoExecAndXactAbortStatements)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }
            
            // NUMERIC_ROUNDABORT alone is enough, but the other six options only match when all of
            // them appear in the same SET; for example SET ANSI_NULLS, QUOTED_IDENTIFIER ON is
            // kept.
            var setAnsiSettings = (from batch in script.Batches
                                              from stmt in batch.Statements
                                              where stmt is PredicateSetStatement &&
                                                    (((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.NumericRoundAbort)
                                                    || ( ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.AnsiNulls) 
                                                         && ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.AnsiPadding) 
                                                         && ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.AnsiWarnings) 
                                                         && ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.ArithAbort) 
                                                         && ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.ConcatNullYieldsNull) 
                                                         && ((PredicateSetStatement)stmt).Options.HasFlag(SetOptions.QuotedIdentifier)
                                                        )
                                                    )
                                              select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in setAnsiSettings)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }

            var setTransactIsolationStmts = (from batch in script.Batches
                                             from stmt in batch.Statements
                                             where stmt is SetTransactionIsolationLevelStatement
                                             select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in setTransactIsolationStmts)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }

            var beginEndBlockStatements = (from batch in script.Batches
                                          from stmt in batch.Statements
                                             where stmt is IfStatement &&
                                                    ((IfStatement)stmt).ThenStatement is BeginEndBlockStatement &&
                                                    ((BeginEndBlockStatement) ((IfStatement) stmt).ThenStatement).StatementList.Statements.Any(
                                                        z => z is PredicateSetStatement && ((PredicateSetStatement) z).Options.HasFlag(SetOptions.NoExec))
                                             select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in beginEndBlockStatements)
            {
                // Here the entire enclosing batch goes, not only the IF statement, so any other
                // statements in that batch are removed as well.
                _addToListOfTokensFromBatch(bcrv.XactBatch, tokenList);
            }


            var useStatements = (from batch in script.Batches
                                 from stmt in batch.Statements
                                 where stmt is UseStatement 
                                 select new { XactStmt = stmt, XactBatch = batch }).ToArray();

            foreach (var bcrv in useStatements)
            {
                _addToListOfTokensFromStatement(bcrv.XactStmt, tokenList);
            }
        }

        /// <summary>
        /// goCountInARow counts GOs seen since the last meaningful token, where whitespace does not
        /// reset it. Starting at 1 means a GO at the very start of the stream is removed too. Trace
        /// for "X GO␤GO␤Y": X sets 0, the first GO is kept (becomes 1), its newline is kept, the
        /// second GO is removed (becomes 2), its newline is removed, and Y resets to 0.
        /// </summary>
        private static void _cleanupRedundantGoStatements(TSqlScript script, IList<TSqlParserToken> tokenListPost)
        {
            // remove subsequent GO statements
            int goCountInARow = 1;

            // then use the token stream instead of the TSqlStatements since the positions of fragments changed
            foreach (var parserToken in script.ScriptTokenStream)
            {
                if (parserToken.TokenType == TSqlTokenType.Go)
                {
                    if (goCountInARow >= 1)
                    {
                        tokenListPost.Add(parserToken);
                    }
                    goCountInARow++;
                }
                else if (parserToken.TokenType == TSqlTokenType.WhiteSpace)
                {
                    // Whitespace is dropped only after a GO that was itself dropped, so the
                    // separator following the first kept GO survives.
                    if (goCountInARow > 1)
                    {
                        tokenListPost.Add(parserToken);
                    }
                }
                else
                {
                    // Any other token type, including comments, counts as content and ends the run
                    // of GOs.
                    goCountInARow = 0;
                }
            }
        }

        /// <summary>
        /// The GO and a CRLF are inserted before every PRINT token without checking what precedes
        /// it.
        /// </summary>
        private static void _addMissingGoStatements(TSqlScript script)
        {
            // make sure every PRINT statement starts a new batch
            foreach (var printToken in script.ScriptTokenStream.Where(s => s.TokenType == TSqlTokenType.Print).ToList())
            {
                // IndexOf is looked up again for each PRINT, because each earlier insertion shifts
                // later positions by two.
                var index = script.ScriptTokenStream.IndexOf(printToken);
                script.ScriptTokenStream.Insert(index, new TSqlParserToken(TSqlTokenType.Go, "GO"));
                script.ScriptTokenStream.Insert(index + 1, new TSqlParserToken(TSqlTokenType.WhiteSpace, "\r\n"));
            }
        }
       
        /// <summary>
        /// Adds every token of the batch, with both index bounds inclusive. The indices are only
        /// valid against the stream as parsed.
        /// </summary>
        private static void _addToListOfTokensFromBatch(TSqlBatch batch, IList<TSqlParserToken> tokenList)
        {
            for (var i = batch.FirstTokenIndex; i <= batch.LastTokenIndex; i++)
            {
                tokenList.Add(batch.ScriptTokenStream[i]);
            }
        }

        /// <summary>
        /// Same inclusive range walk as for a batch, but limited to one statement's tokens.
        /// </summary>
        private static void _addToListOfTokensFromStatement(TSqlStatement stmt, IList<TSqlParserToken> tokenList)
        {
            // find first token index from expression
            for (var i = stmt.FirstTokenIndex; i <= stmt.LastTokenIndex; i++)
            {
                tokenList.Add(stmt.ScriptTokenStream[i]);
            }
        }

        /* fields */
        private readonly ITransactSqlScriptParser _transactSqlScriptParser;
        /// <summary>
        /// The parser produces the TSqlScript, and the writer renders the edited token stream. Both
        /// are supplied through the constructor.
        /// </summary>
        private readonly ITransactSqlWriter _transactSqlWriter;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Validation;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    /// <summary>
    /// Renders Transact-SQL into discrete batches.
    /// </summary>
    internal sealed class ScriptBatchRenderer : IScriptBatchRenderer
    {
        /// <summary>
        /// Comment tokens are the only kind collected when walking back from a statement, so blank
        /// lines or other tokens stop the walk.
        /// </summary>
        private static readonly TSqlTokenType[] CommentTokens =
        {
            TSqlTokenType.SingleLineComment, TSqlTokenType.MultilineComment
        };

        /// <summary>
        /// Renders a T-SQL script as a sequence of discrete Transact-SQL batches.
        /// </summary>
        /// <param name="script">The script to be rendered.</param>
        /// <returns>A sequence of Transact-SQL batches.</returns>
        public IEnumerable<ParsedScriptBatch> RenderBatches(TSqlScript script)
        {
            // Deferred: each batch is rendered only when the sequence is enumerated, and again on
            // every enumeration.
            return script.Batches.Select(RenderBatch);
        }

        /// <summary>
        /// Classifies a batch by its statements; the SET-predicate check runs first, so a batch
        /// holding only USE statements is marked as predicate-SET and USE.
        /// </summary>
        private static ParsedScriptBatch RenderBatch(TSqlBatch batch)
        {
            // Default for any batch that mixes in statements other than SET and USE.
            var batchType = BatchType.Executable;
            if (IsPredicateSetAndUseStatementsOnly(batch))
            {
                batchType = BatchType.PredicateSetAndUseStatementsOnly;
            }
            else if (IsSetOnOffAndUseStatementsOnly(batch))
            {
                batchType = BatchType.SetOnOffAndUseStatementsOnly;
            }

            return new ParsedScriptBatch(FlattenBatchToString(batch), batchType);
        }

        private static bool IsPredicateSetAndUseStatementsOnly(TSqlBatch batch)
        {
            // Counts must add up to the whole batch; an empty batch gives 0 + 0 == 0 and is
            // classed as SET-only too.
            return batch.Statements.OfType<PredicateSetStatement>().Count()
                + batch.Statements.OfType<UseStatement>().Count()
                == batch.Statements.Count;
        }

        private static bool IsSetOnOffAndUseStatementsOnly(TSqlBatch batch)
        {
            return batch.Statements.OfType<SetOnOffStatement>().Count() +
                batch.Statements.OfType<UseStatement>().Count()
                == batch.Statements.Count;
        }


        /// <summary>
        /// Last() throws on a batch with no statements, so an empty batch cannot be flattened.
        /// </summary>
        private static string FlattenBatchToString(TSqlBatch batch)
        {
            var lastStatement = batch.Statements.Last();
            // Each statement carries its own leading comments and trailing whitespace, so joining
            // the pieces keeps the original layout.
            var parserTokens = batch.Statements.Select(stmt => GetParserTokens(stmt, lastStatement));
            return string.Join(String.Empty, parserTokens.Select(GetTokenStreamText));
        }

        private static IEnumerable<TSqlParserToken> GetParserTokens(TSqlFragment stmt, TSqlStatement lastStatement)
        {
            // Comments that immediately precede a statement are considered 
            // part of that statement. So traverse backwards from the statement's
            // first token and collect comments until a non-comment token is found.
            var precedingComments = new List<TSqlParserToken>();
            var tokenStream = stmt.ScriptTokenStream;
            // Walks back from the token before the statement, stopping at index 0 or at the first
            // non-comment token.
            for (var i = stmt.FirstTokenIndex - 1; i >= 0; i--)
            {
                if (!CommentTokens.Contains(tokenStream[i].TokenType))
                {
                    break;
                }

                precedingComments.Insert(0, tokenStream[i]);
            }

            // Remove a leading whitespace token from precedingComments. This prevents earlier statements 
            // having the trailing newline of previous statements. e.g.:
            //
            // statement1\r\n
            // statement2\r\n
            //
            // Without the below fix, statement 2 would have the newline from
            // statement 1 as a preceding whitespace token. We'd then get:
            // 
            // statement1
            // <empty line>
            // statement2
            if (precedingComments.Any() && precedingComments.First().TokenType == TSqlTokenType.WhiteSpace)
                precedingComments.RemoveAt(0);

            // Add the statement's own tokens, from its first token to its last.
            for (int i = stmt.FirstTokenIndex; i <= stmt.LastTokenIndex; i++)
            {
                precedingComments.Add(tokenStream[i]);
            }

            // Tokens following the last statement in the batch, up to the batch
            // separator, are considered part of the statement.
            if (stmt.Equals(lastStatement))
            {
                // For the last statement, everything up to GO (or the end of the stream) is kept,
                // so trailing comments stay with the batch.
                for (int i = stmt.LastTokenIndex + 1; i < tokenStream.Count; i++)
                {
                    if (tokenStream[i].TokenType == TSqlTokenType.Go)
                        break;

                    precedingComments.Add(tokenStream[i]);
                }
            }
            else
            {
                // Whitespace directly following the statement isn't treated as part of it
                // by the parser. So check and add it if it exists
                var possibleWhitespace = tokenStream[stmt.LastTokenIndex + 1];
                // Indexing LastTokenIndex + 1 relies on a non-last statement always having at
                // least one token after it.
                if (possibleWhitespace.TokenType == TSqlTokenType.WhiteSpace)
                {
                    precedingComments.Add(possibleWhitespace);
                }
            }

            return precedingComments;
        }

        private static string GetTokenStreamText(IEnumerable<TSqlParserToken> tokens)
        {
            var bldr = new StringBuilder();
            using (TextWriter writer = new StringWriter(bldr))
            {
                foreach (var token in tokens)
                {
                    writer.Write(token.Text);
                }
            }

            return bldr.ToString();
        }
    }
}

/*
 * Scans a parsed script's raw token stream for dotted object names and rejects three-part names
 * whose first part is the target database, throwing SqlParsingException at the first such
 * reference. Four-part patterns are skipped whole without any comparison. A three-part match
 * preceded by EXTERNAL NAME is allowed. The database part is compared after stripping square
 * brackets, ignoring case under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Properties;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class DatabaseReferenceValidator : IDatabaseReferenceValidator
    {
        public void Validate(string databaseName, TSqlScript script)
        {
            var tokenStream = script.ScriptTokenStream;
            // Branches that match a whole name move i to its last token, so the loop's increment
            // lands just past the name and its later parts are never read as new starts.
            for (var i = 0; i < tokenStream.Count; i++)
            {
                var token = tokenStream[i];
                switch (token.TokenType)
                {
                    case TSqlTokenType.EndOfFile:
                        return;

                    default:
                        // The final token cannot begin a dotted name, so scanning stops there.
                        if (i + 1 >= tokenStream.Count)
                            return;

                        // A name starts at a plain or quoted identifier directly followed by a dot
                        // token. Whitespace is its own token, so "a . b" does not match any
                        // pattern.
                        if ((token.TokenType == TSqlTokenType.Identifier || token.TokenType == TSqlTokenType.QuotedIdentifier)
                            && tokenStream[i + 1].TokenType == TSqlTokenType.Dot)
                        {
                            // Pattern a.b.c.d, seven tokens from i. It is skipped without
                            // comparing any part to the database name.
                            var haveAtLeastSixTokens = i + 6 <= tokenStream.Count;
                            if (haveAtLeastSixTokens &&
                                (tokenStream[i + 2].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 2].TokenType == TSqlTokenType.QuotedIdentifier) &&
                                tokenStream[i + 3].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 4].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 4].TokenType == TSqlTokenType.QuotedIdentifier) &&
                                tokenStream[i + 5].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 6].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 6].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                i += 6;
                                continue;
                            }

                            // Pattern a.b..d, with the third part empty. It is skipped without
                            // comparison.
                            var haveAtLeastFiveTokens = i + 5 <= tokenStream.Count;
                            if (haveAtLeastFiveTokens &&
                                (tokenStream[i + 2].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 2].TokenType == TSqlTokenType.QuotedIdentifier) &&
                                tokenStream[i + 3].TokenType == TSqlTokenType.Dot &&
                                tokenStream[i + 4].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 5].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 5].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                i += 5;
                                continue;
                            }

                            // Pattern a..c.d, with the second part empty. It is skipped without
                            // comparison.
                            if (haveAtLeastFiveTokens &&
                                tokenStream[i + 2].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 3].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 3].TokenType == TSqlTokenType.QuotedIdentifier) &&
                                tokenStream[i + 4].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 5].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 5].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                i += 5;
                                continue;
                            }

                            // Token pattern: identifier, three consecutive dots, identifier. It is
                            // skipped without comparison.
                            if (i + 4 <= tokenStream.Count && tokenStream[i + 2].TokenType == TSqlTokenType.Dot &&
                                tokenStream[i + 3].TokenType == TSqlTokenType.Dot
                                && (tokenStream[i + 4].TokenType == TSqlTokenType.Identifier ||
                                    tokenStream[i + 4].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                //<database>..<object>
                                i += 4;
                                continue;
                            }

                            var haveAtLeastFourTokens = i + 4 <= tokenStream.Count;
                            // Pattern db.schema.object, the only full three-part form that is
                            // checked against databaseName.
                            if (haveAtLeastFourTokens &&
                                (tokenStream[i + 2].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 2].TokenType == TSqlTokenType.QuotedIdentifier) &&
                                tokenStream[i + 3].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 4].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 4].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                var lastIdx = i + 4;

                                // Example: with databaseName "Sales", token "[sales]" unquotes to
                                // "sales" and matches, so "[sales].dbo.Orders" throws unless
                                // EXTERNAL NAME precedes it.
                                if (UnquoteIdentifier(token.Text)
                                    .Equals(databaseName, StringComparison.CurrentCultureIgnoreCase)
                                    && !AreProceedingTokensCLRIdentifiers(tokenStream, i))
                                {
                                    // violatingCode joins the raw texts of all five tokens,
                                    // brackets kept. offendingName drops the database part and its
                                    // dot, giving "dbo.Orders" in the example above.
                                    var violatingCode = token.Text + tokenStream[i + 1].Text + tokenStream[i + 2].Text +
                                                        tokenStream[i + 3].Text + tokenStream[i + 4].Text;
                                    var offendingName = tokenStream[i + 2].Text + tokenStream[i + 3].Text +
                                                        tokenStream[i + 4].Text;
                                    var msg = string.Format(Resources.ThreePartObjectReferenceValidationError,
                                        violatingCode, offendingName);
                                    // The reported position is the line and column of the database
                                    // token.
                                    var err = new AnonymousFileErrorInfo(msg, token.Line, token.Column);
                                    throw new SqlParsingException(msg, new List<AnonymousFileErrorInfo> {err});
                                }

                                i = lastIdx;
                                continue;
                            }

                            // Pattern db..object, with two dots and the schema omitted. Here
                            // offendingName is only the object token's text.
                            if (i + 3 <= tokenStream.Count && tokenStream[i + 2].TokenType == TSqlTokenType.Dot &&
                                (tokenStream[i + 3].TokenType == TSqlTokenType.Identifier ||
                                 tokenStream[i + 3].TokenType == TSqlTokenType.QuotedIdentifier))
                            {
                                var last = i + 3;

                                if (UnquoteIdentifier(token.Text)
                                    .Equals(databaseName, StringComparison.CurrentCultureIgnoreCase)
                                    && !AreProceedingTokensCLRIdentifiers(tokenStream, i))
                                {
                                    var violatingCode = token.Text + tokenStream[i + 1].Text + tokenStream[i + 2].Text +
                                                        tokenStream[i + 3].Text;
                                    var offendingName = tokenStream[i + 3].Text;
                                    var msg = string.Format(Resources.ThreePartObjectReferenceValidationError,
                                        violatingCode, offendingName);
                                    var err = new AnonymousFileErrorInfo(msg, token.Line, token.Column);
                                    throw new SqlParsingException(msg, new List<AnonymousFileErrorInfo> {err});
                                }

                                // No continue is needed here: the break below ends the switch, and
                                // the loop increment then steps past the object token.
                                i = last;
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Walks backward from the token before the name, skipping whitespace and any identifier
        /// spelled NAME in any case. It returns true only if the first other token is EXTERNAL, as
        /// in "EXTERNAL NAME Sales.Ns.Method". The loop stops before index 0, so that token is
        /// never checked, and reaching it gives false.
        /// </summary>
        private static bool AreProceedingTokensCLRIdentifiers(IList<TSqlParserToken> tokenStream, int startIdx)
        {
            for (var i = startIdx - 1; i > 0; i--)
            {
                var token = tokenStream[i];
                if (token.TokenType == TSqlTokenType.WhiteSpace
                    || (token.TokenType == TSqlTokenType.Identifier &&
                        token.Text.Equals("NAME", StringComparison.InvariantCultureIgnoreCase)))
                    continue;

                // Any other token, such as FROM or a comma, means the name is an ordinary object
                // reference.
                return token.TokenType == TSqlTokenType.External;
            }

            return false;
        }

        /// <summary>
        /// Removes every leading '[' and trailing ']' character. Double-quoted identifiers keep
        /// their quotes, so "\"Sales\"" does not equal Sales.
        /// </summary>
        private static string UnquoteIdentifier(string quotedIdentifier)
        {
            return quotedIdentifier.TrimStart('[').TrimEnd(']');
        }
    }
}

/*
 * Parses T-SQL text into a ScriptDom syntax tree, using the parser class that matches the
 * requested dialect. ParseScript turns any reported parse errors into a SqlParsingException that
 * carries both a combined message and per-error line and column entries. The public
 * ParseScriptFragment returns the tree and ignores errors. ParseConditionSql parses a standalone
 * boolean expression by embedding it in a throwaway IF statement and returning its predicate.
 * Every path goes through the private ParseScriptFragment, which builds a new parser for each call
 * and requires the result to be a TSqlScript.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing
{
    internal sealed class TransactSqlScriptParser: ITransactSqlScriptParser
    {
        public TSqlScript ParseScriptFragment(TextReader reader, SqlDsp sqlDsp)
        {
            IList<ParseError> errors;
            return ParseScriptFragment(reader, sqlDsp, out errors);
        }

        public TSqlScript ParseScript(string scriptText, SqlDsp sqlDsp)
        {
            TSqlScript parsedScript;
            using (TextReader sr = new StringReader(scriptText))
            {
                try
                {
                    IList<ParseError> errors;
                    parsedScript = ParseScriptFragment(sr, sqlDsp, out errors);

                    // ScriptDom reports syntax errors through the out list rather than by
                    // throwing, so the list is checked here to reject invalid SQL.
                    if (errors.Any())
                    {
                        var errorMessage = ParsingErrorsToErrorMessage(errors);
                        var fileErrors = ConvertNativeParseErrors(errors);
                        throw new SqlParsingException(errorMessage, fileErrors);
                    }
                }
                finally
                {
                    sr.Close();
                }
            }
            return parsedScript;
        }

        public BooleanExpression ParseConditionSql(string conditionSql, SqlDsp sqlDsp)
        {
            // Null or empty means there is no condition, and callers get null instead of a
            // predicate.
            if (string.IsNullOrEmpty(conditionSql))
            {
                return null;
            }

            IfStatement ifStatement;
            // A bare expression is not a valid script, so it is wrapped as IF (condition) followed
            // by a dummy block. Errors on the first line therefore report columns shifted by the
            // four characters of the IF ( prefix.
            using (TextReader sr = new StringReader(string.Format("IF ({0}) BEGIN PRINT 'Dummy then'; END", conditionSql)))
            {
                try
                {
                    IList<ParseError> errors;
                    var result = ParseScriptFragment(sr, sqlDsp, out errors);

                    if (errors.Any())
                    {
                        var errorMessage = string.Format("Failed to parse condition ({0}):{1}{2}", conditionSql, System.Environment.NewLine, ParsingErrorsToErrorMessage(errors));
                        var fileErrors = ConvertNativeParseErrorsInCondition(errors);
                        throw new SqlParsingException(errorMessage, fileErrors);
                    }

                    // A well-formed wrapper yields exactly one batch holding one IF statement. If
                    // the text produced anything else, Single throws InvalidOperationException,
                    // not SqlParsingException.
                    var batch = result.Batches.Single();
                    ifStatement = (IfStatement)batch.Statements.Single();
                }
                finally
                {
                    sr.Close();
                }
            }
            return ifStatement.Predicate;
        }

        private static string ParsingErrorsToErrorMessage(IEnumerable<ParseError> errors)
        {
            return string.Join(System.Environment.NewLine, errors.Select(error => string.Format("Error parsing line {0}, column {1}: {2}", error.Line, error.Column, error.Message)));
        }

        private static TSqlParser _getParser(SqlDsp sqlDsp)
        {
            switch (sqlDsp)
            {
                // The true argument starts the parser with QUOTED_IDENTIFIER on. SqlAzure reuses
                // the 140 grammar with the Azure engine type, and any other value falls through to
                // SqlDspUnsupportedException.
                case SqlDsp.Sql100:
                    return new TSql100Parser(true);
                case SqlDsp.Sql110:
                    return new TSql110Parser(true);
                case SqlDsp.Sql120:
                    return new TSql120Parser(true);
                case SqlDsp.Sql130:
                    return new TSql130Parser(true);
                case SqlDsp.Sql140:
                    return new TSql140Parser(true);
                case SqlDsp.SqlAzure:
                    return new TSql140Parser(true, SqlEngineType.SqlAzure);
            }
            throw new SqlDspUnsupportedException(string.Format("Unsupported SQL Version in parser request ({0}).", sqlDsp));
        }

        private static IEnumerable<AnonymousFileErrorInfo> ConvertNativeParseErrors(IEnumerable<ParseError> parseErrors)
        {
            return parseErrors.Select(parseError => new AnonymousFileErrorInfo(parseError.Message, parseError.Line, parseError.Column));
        }

        private static IEnumerable<AnonymousFileErrorInfo> ConvertNativeParseErrorsInCondition(IEnumerable<ParseError> parseErrors)
        {
            return parseErrors.Select(parseError => new AnonymousFileErrorInfo(string.Format("Error parsing condition sql in script metadata: {0}", parseError.Message), parseError.Line, parseError.Column));
        }

        private static TSqlScript ParseScriptFragment(TextReader reader, SqlDsp sqlDsp, out IList<ParseError> errors)
        {
            var parser = _getParser(sqlDsp);

            var fragment = parser.Parse(reader, out errors);

            // Parse returns a general TSqlFragment, and anything other than a TSqlScript,
            // including null, is reported as a parse failure.
            var tSqlScript = fragment as TSqlScript;
            if (tSqlScript == null)
            {
                throw new SqlParsingException(string.Format("Unexpected TransactSql parse result type {0}.", fragment?.GetType()));
            }

            return tSqlScript;
        }
    }
}

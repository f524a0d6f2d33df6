/*
 * Rejects a USE statement that names the target database directly, by scanning the script's raw
 * token stream rather than the syntax tree. For each USE token it takes the next token, or the one
 * after it if the next is whitespace, and compares its name with the target name.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class UseStatementValidator: IUseStatementValidator
    {
        public void Validate(string databaseName, TSqlScript script)
        {
            var scriptDomTokens = script.ScriptTokenStream;

            foreach (var token in scriptDomTokens.Where(token => token.TokenType == TSqlTokenType.Use))
            {
                var idx = scriptDomTokens.IndexOf(token);

                // When USE is the final token there is no name to read, and the method returns
                // without checking any later tokens.
                if (idx + 2 > scriptDomTokens.Count)
                {
                    return;
                }

                var name = scriptDomTokens[idx + 1];

                if (name.TokenType == TSqlTokenType.WhiteSpace)
                {
                    name = scriptDomTokens[idx + 2];
                }

                if (name.TokenType == TSqlTokenType.QuotedIdentifier || name.TokenType == TSqlTokenType.Identifier)
                {
                    var unquotedName = UnquoteIdentifier(name.Text);
                    
                    // The match ignores case using the current culture. For example, USE [Sales]
                    // with the target name sales compares Sales with sales and throws, with the
                    // error located at the USE token.
                    if (unquotedName.Equals(databaseName, System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        var errorMessage = string.Format("This statement (USE [{0}]) is not permitted as cross-database object/data modification could occur. Please use a SQLCMD variable if you wish to alter the execution context, i.e. USE [$(DatabaseName)]", unquotedName);
                        var fileErrorInfo = new AnonymousFileErrorInfo(errorMessage, token.Line, token.Column);
                        throw new SqlParsingException(errorMessage, new List<AnonymousFileErrorInfo> { fileErrorInfo });
                    }
                }
            }
        }

        private static string UnquoteIdentifier(string quotedIdentifier)
        {
            return quotedIdentifier.TrimStart('[').TrimEnd(']');
        }
    }
}

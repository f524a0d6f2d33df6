using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Core.TransactSql.Properties;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public sealed partial class RerunnableTransactSqlScriptParser
    {
        /// <summary>
        /// Makes the script's CREATE statement safe to run again. A CREATE TABLE is guarded by an
        /// existence check. A CREATE of a procedure, view or function becomes an ALTER: with
        /// createIfNotExists a stub is created first when the object is missing, otherwise the
        /// object is dropped when it exists and created again (as a trigger always is). Returns
        /// false, with the script as parsed, when there is no such CREATE to change; a USE
        /// statement stops with an error, since the script must run in its own database.
        /// </summary>
        public bool MakeScriptRerunnable(TextReader reader, SqlDsp sqlDsp, bool createIfNotExists, out TSqlScript changedObject)
        {
            changedObject = _transactSqlScriptParser.ParseScriptFragment(reader, sqlDsp);
            var useStatement = changedObject.Batches.SelectMany(b => b.Statements).OfType<UseStatement>().FirstOrDefault();
            if (useStatement != null)
            {
                throw new VersioningEngineException(string.Format(Resources.IncorrectDbContextError, useStatement.DatabaseName.Value));
            }

            var statement = _getFirstObjectStatement(changedObject);
            string prefix;
            var createToAlter = false;
            switch (statement)
            {
                case CreateTableStatement table:
                    prefix = $"IF OBJECT_ID(N'{_literal(table.SchemaObjectName)}', N'U') IS NULL\r\n";
                    break;
                case CreateProcedureStatement procedure:
                    prefix = _guard(procedure.ProcedureReference.Name, "PROCEDURE", "AS RETURN 0", createIfNotExists);
                    createToAlter = createIfNotExists;
                    break;
                case CreateViewStatement view:
                    prefix = _guard(view.SchemaObjectName, "VIEW", "AS SELECT 1 AS [Stub]", createIfNotExists);
                    createToAlter = createIfNotExists;
                    break;
                case CreateFunctionStatement function:
                    prefix = _guard(function.Name, "FUNCTION", _functionStub(function.ReturnType), createIfNotExists);
                    createToAlter = createIfNotExists;
                    break;
                case CreateTriggerStatement trigger when trigger.TriggerObject.TriggerScope == TriggerScope.Normal:
                    prefix = _guard(trigger.Name, "TRIGGER", null, false);
                    break;
                default:
                    return false;
            }

            var text = new StringBuilder();
            for (var i = 0; i < changedObject.ScriptTokenStream.Count; i++)
            {
                if (i == statement.FirstTokenIndex)
                {
                    text.Append(prefix);
                }
                var token = changedObject.ScriptTokenStream[i];
                text.Append(createToAlter && i == statement.FirstTokenIndex && token.TokenType == TSqlTokenType.Create ? "ALTER" : token.Text);
            }

            changedObject = _transactSqlScriptParser.ParseScript(text.ToString(), sqlDsp);
            return true;
        }

        /// <summary>
        /// A batch that creates a stub of the object when it is missing (so the CREATE can become
        /// an ALTER), or drops the object when it exists.
        /// </summary>
        private static string _guard(SchemaObjectName name, string objectKind, string stubBody, bool createIfNotExists)
        {
            return createIfNotExists
                ? $"IF OBJECT_ID(N'{_literal(name)}') IS NULL\r\n    EXEC(N'CREATE {objectKind} {_quoted(name).Replace("'", "''")} {stubBody.Replace("'", "''")}');\r\nGO\r\n"
                : $"IF OBJECT_ID(N'{_literal(name)}') IS NOT NULL\r\n    DROP {objectKind} {_quoted(name)};\r\nGO\r\n";
        }

        /// <summary>
        /// ALTER FUNCTION cannot change a function's kind, so the stub is of the same kind.
        /// </summary>
        private static string _functionStub(FunctionReturnType returnType)
        {
            switch (returnType)
            {
                case SelectFunctionReturnType _:
                    return "() RETURNS TABLE AS RETURN SELECT 1 AS [Stub]";
                case TableValuedFunctionReturnType _:
                    return "() RETURNS @Stub TABLE ([Stub] int) AS BEGIN RETURN END";
            }
            return "() RETURNS int AS BEGIN RETURN 0 END";
        }

        private static string _quoted(SchemaObjectName name)
        {
            var parts = new List<string>();
            if (name.SchemaIdentifier != null)
            {
                parts.Add(name.SchemaIdentifier.Value);
            }
            parts.Add(name.BaseIdentifier.Value);
            return string.Join(".", parts.Select(p => "[" + p.Replace("]", "]]") + "]"));
        }

        private static string _literal(SchemaObjectName name) => _quoted(name).Replace("'", "''");
    }
}

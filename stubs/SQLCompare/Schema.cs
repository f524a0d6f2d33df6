// Stands in for SQL Compare's schema model (part of the SQL Compare stand-in): the objects a
// scripts folder creates, one per CREATE statement, keyed by type and name, with a definition
// that ignores white space and comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SQLCompare
{
    internal sealed class Schema
    {
        public IDictionary<string, SchemaObject> Objects { get; } = new Dictionary<string, SchemaObject>(StringComparer.OrdinalIgnoreCase);

        public static Schema FromScriptsFolder(string folder, bool ignoreParserErrors, int parserErrorExitCode)
        {
            var schema = new Schema();
            foreach (var file in Directory.EnumerateFiles(folder, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                var fragment = new TSql160Parser(false).Parse(new StringReader(File.ReadAllText(file)), out var errors);
                if (errors.Count != 0)
                {
                    if (ignoreParserErrors)
                        continue;
                    throw new ToolException(parserErrorExitCode, $"Could not parse '{file}': line {errors[0].Line}: {errors[0].Message}");
                }
                SchemaObject current = null;
                foreach (var statement in ((TSqlScript)fragment).Batches.SelectMany(batch => batch.Statements))
                {
                    var created = SchemaObject.For(statement, Path.GetFileName(file));
                    if (created != null)
                    {
                        current = created;
                        schema.Objects[created.Key] = created;
                    }
                    else if (current != null && !(statement is InsertStatement))
                    {
                        // Constraints and indexes in a table's file belong to that table.
                        current.Add(statement);
                    }
                }
            }
            return schema;
        }
    }

    internal sealed class SchemaObject
    {
        private readonly List<TSqlStatement> _statements = new List<TSqlStatement>();

        private SchemaObject(string type, string sqlType, string folder, int order, string name, string fileName, TSqlStatement statement)
        {
            Type = type;
            SqlType = sqlType;
            Folder = folder;
            Order = order;
            Name = name;
            FileName = fileName;
            _statements.Add(statement);
        }

        public string Type { get; }
        public string SqlType { get; }
        public string Folder { get; }
        public int Order { get; }
        public string Name { get; }
        public string FileName { get; }
        public string Key => Type + " " + Name;

        public IEnumerable<string> Batches => _statements.Select(Text);
        public string Script => string.Join(Environment.NewLine, Batches.Select(batch => batch + Environment.NewLine + "GO")) + Environment.NewLine;

        public string Definition => string.Join(" ", _statements.SelectMany(s => s.ScriptTokenStream.Skip(s.FirstTokenIndex).Take(s.LastTokenIndex - s.FirstTokenIndex + 1))
            .Where(t => t.TokenType != TSqlTokenType.WhiteSpace && t.TokenType != TSqlTokenType.SingleLineComment && t.TokenType != TSqlTokenType.MultilineComment)
            .Select(t => t.Text));

        public void Add(TSqlStatement statement) => _statements.Add(statement);

        private static string Text(TSqlStatement statement) =>
            string.Concat(statement.ScriptTokenStream.Skip(statement.FirstTokenIndex).Take(statement.LastTokenIndex - statement.FirstTokenIndex + 1).Select(t => t.Text));

        /// <summary>
        /// Only CREATE SCHEMA, TABLE, FUNCTION, VIEW and PROCEDURE start an object in this stub,
        /// unlike the real schema model, which also reads other object types such as triggers,
        /// synonyms and user-defined types; any other statement gives null here and is then either
        /// added to the object created before it in the same file or, when it comes before any such
        /// CREATE in that file, dropped.
        /// </summary>
        public static SchemaObject For(TSqlStatement statement, string fileName)
        {
            switch (statement)
            {
                case CreateSchemaStatement s:
                    return new SchemaObject("schema", "SCHEMA", Path.Combine("Security", "Schemas"), 0, Quote(s.Name), fileName, statement);
                case CreateTableStatement s:
                    return new SchemaObject("table", "TABLE", "Tables", 1, Quote(s.SchemaObjectName), fileName, statement);
                case CreateFunctionStatement s:
                    return new SchemaObject("function", "FUNCTION", "Functions", 2, Quote(s.Name), fileName, statement);
                case CreateViewStatement s:
                    return new SchemaObject("view", "VIEW", "Views", 3, Quote(s.SchemaObjectName), fileName, statement);
                case CreateProcedureStatement s:
                    return new SchemaObject("storedprocedure", "PROCEDURE", "Stored Procedures", 4, Quote(s.ProcedureReference.Name), fileName, statement);
                default:
                    return null;
            }
        }

        private static string Quote(Identifier name) => "[" + name.Value.Replace("]", "]]") + "]";

        private static string Quote(SchemaObjectName name) =>
            Quote(name.SchemaIdentifier ?? new Identifier { Value = "dbo" }) + "." + Quote(name.BaseIdentifier);
    }
}

// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a scripts
// folder as a data source. Its scripts are parsed with ScriptDom: CREATE TABLE (and ALTER TABLE ADD
// primary key) statements give the tables, columns and keys; INSERT ... VALUES statements in a table's
// data script Data/<schema>.<table>_Data.sql give its rows. Synchronizing rewrites those data scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class ScriptsFolder : DataSource
    {
        private readonly string m_Path;
        private readonly bool m_IgnoreParserErrors;

        /// <param name="ignoreParserErrors">Skip the scripts that cannot be parsed, rather than throw ScriptParseException.</param>
        public ScriptsFolder(string path, bool ignoreParserErrors)
        {
            m_Path = path;
            m_IgnoreParserErrors = ignoreParserErrors;
        }

        public override string ToString()
        {
            return m_Path;
        }

        /// <summary>The tables of the folder's scripts, with their rows.</summary>
        public override IList<TableData> GetTables()
        {
            var statements = new List<KeyValuePair<string, TSqlStatement>>();
            foreach (string file in Directory.GetFiles(m_Path, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetRelativePath(m_Path, file);
                IList<ParseError> errors;
                TSqlFragment script;
                using (TextReader reader = File.OpenText(file))
                {
                    script = new TSql160Parser(true).Parse(reader, out errors);
                }
                if (errors.Count > 0)
                {
                    if (m_IgnoreParserErrors)
                    {
                        continue;
                    }
                    throw new ScriptParseException(string.Format("{0}({1}): {2}", name, errors[0].Line, errors[0].Message));
                }
                statements.AddRange(((TSqlScript)script).Batches.SelectMany(b => b.Statements)
                    .Select(s => new KeyValuePair<string, TSqlStatement>(name, s)));
            }

            var tables = new Dictionary<string, TableData>(StringComparer.OrdinalIgnoreCase);
            foreach (CreateTableStatement create in statements.Select(s => s.Value).OfType<CreateTableStatement>())
            {
                AddTable(tables, create);
            }
            foreach (AlterTableAddTableElementStatement alter in statements.Select(s => s.Value).OfType<AlterTableAddTableElementStatement>())
            {
                AddKey(Find(tables, alter.SchemaObjectName), alter.Definition);
            }
            foreach (KeyValuePair<string, TSqlStatement> statement in statements.Where(s => s.Value is InsertStatement))
            {
                AddRows(tables, statement.Key, (InsertStatement)statement.Value);
            }
            return tables.Values.ToList();
        }

        public override void LoadRows(TableData table)
        {
            // The rows were read with the tables.
        }

        /// <summary>Rewrites each table's data script with the first source's rows; a table left without rows loses its data script.</summary>
        public override void Synchronize(IList<TableDifference> differences)
        {
            foreach (TableDifference difference in differences)
            {
                string path = Path.Combine(m_Path, "Data", difference.Table2.FullName + "_Data.sql");
                if (difference.Rows1.Count == 0)
                {
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                    }
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path, SyncStatement.Inserts(difference.Table2, difference.Columns, difference.Rows1).Select(s => s.ScriptText));
            }
        }

        private static void AddTable(Dictionary<string, TableData> tables, CreateTableStatement create)
        {
            var table = new TableData(create.SchemaObjectName.SchemaIdentifier?.Value ?? "dbo", create.SchemaObjectName.BaseIdentifier.Value);
            foreach (ColumnDefinition column in create.Definition.ColumnDefinitions)
            {
                var type = column.DataType as SqlDataTypeReference;
                if (column.ComputedColumnExpression != null || (type != null && (type.SqlDataTypeOption == SqlDataTypeOption.Timestamp || type.SqlDataTypeOption == SqlDataTypeOption.Rowversion)))
                {
                    continue;
                }
                table.Columns.Add(column.ColumnIdentifier.Value);
                table.HasIdentity |= column.IdentityOptions != null;
                if (column.Constraints.OfType<UniqueConstraintDefinition>().Any(c => c.IsPrimaryKey))
                {
                    table.KeyColumns.Add(column.ColumnIdentifier.Value);
                }
            }
            tables[table.FullName] = table;
            AddKey(table, create.Definition);
        }

        private static void AddKey(TableData table, TableDefinition definition)
        {
            UniqueConstraintDefinition key = definition?.TableConstraints.OfType<UniqueConstraintDefinition>().FirstOrDefault(c => c.IsPrimaryKey);
            if (table != null && key != null)
            {
                table.KeyColumns.Clear();
                table.KeyColumns.AddRange(key.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value));
            }
        }

        private static void AddRows(Dictionary<string, TableData> tables, string file, InsertStatement insert)
        {
            var target = insert.InsertSpecification.Target as NamedTableReference;
            var source = insert.InsertSpecification.InsertSource as ValuesInsertSource;
            if (target == null || source == null)
            {
                throw new InvalidDataException(string.Format("{0}({1}): only INSERT ... VALUES statements into a table are read.", file, insert.StartLine));
            }
            TableData table = Find(tables, target.SchemaObject);
            if (table == null)
            {
                throw new InvalidDataException(string.Format("{0}({1}): the scripts folder has no CREATE TABLE script for the table {2}.", file, insert.StartLine, target.SchemaObject.BaseIdentifier.Value));
            }
            if (!string.Equals(file, Path.Combine("Data", table.FullName + "_Data.sql"), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            IList<ColumnReferenceExpression> columns = insert.InsertSpecification.Columns;
            int[] indexes = columns.Count == 0
                ? Enumerable.Range(0, table.Columns.Count).ToArray()
                : columns.Select(c => table.IndexOf(c.MultiPartIdentifier.Identifiers.Last().Value)).ToArray();
            if (indexes.Contains(-1))
            {
                throw new InvalidDataException(string.Format("{0}({1}): a column of the INSERT statement is not a column of {2}.", file, insert.StartLine, table.FullName));
            }
            foreach (RowValue rowValue in source.RowValues)
            {
                if (rowValue.ColumnValues.Count != indexes.Length)
                {
                    throw new InvalidDataException(string.Format("{0}({1}): the row has {2} values for {3} columns.", file, rowValue.StartLine, rowValue.ColumnValues.Count, indexes.Length));
                }
                var row = new object[table.Columns.Count];
                for (int i = 0; i < indexes.Length; i++)
                {
                    try
                    {
                        row[indexes[i]] = SqlValue.FromLiteral(rowValue.ColumnValues[i]);
                    }
                    catch (InvalidDataException e)
                    {
                        throw new InvalidDataException(file + ": " + e.Message, e);
                    }
                }
                table.Rows.Add(row);
            }
        }

        private static TableData Find(Dictionary<string, TableData> tables, SchemaObjectName name)
        {
            TableData table;
            return tables.TryGetValue((name.SchemaIdentifier?.Value ?? "dbo") + "." + name.BaseIdentifier.Value, out table) ? table : null;
        }
    }
}

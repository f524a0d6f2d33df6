// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): the DELETE,
// UPDATE and INSERT statements that make the second source's rows match the first's, each both as
// a command with its values as parameters and as script text with the values as literals.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class SyncStatement
    {
        /// <param name="format">The statement with {0}, {1}, ... where the values go.</param>
        private SyncStatement(string format, object[] values)
        {
            Values = values;
            CommandText = string.Format(format, values.Select((v, i) => (object)("@p" + i)).ToArray());
            ScriptText = string.Format(format, values.Select(v => (object)SqlValue.ToLiteral(v)).ToArray());
        }

        /// <summary>The statement with the values as parameters @p0, @p1, ...</summary>
        public string CommandText { get; }

        public object[] Values { get; }

        public string ScriptText { get; }

        /// <summary>The statements for a table: deletes, then updates, then inserts.</summary>
        public static List<SyncStatement> For(TableDifference difference)
        {
            var statements = new List<SyncStatement>();
            string table = Escape(difference.Table2.QuotedName);
            string[] columns = difference.Columns.Select(c => Escape(SqlValue.QuoteName(c))).ToArray();

            foreach (object[] row in difference.OnlyIn2)
            {
                statements.Add(new SyncStatement("DELETE FROM " + table + " WHERE " + KeyCondition(difference, columns, 0),
                    difference.KeyIndexes.Select(i => row[i]).ToArray()));
            }
            foreach (object[][] rows in difference.Different)
            {
                var changed = Enumerable.Range(0, columns.Length)
                    .Where(i => !difference.KeyIndexes.Contains(i) && !SqlValue.AreEqual(rows[0][i], rows[1][i])).ToList();
                string set = string.Join(", ", changed.Select((c, n) => columns[c] + " = {" + n + "}"));
                var values = changed.Select(c => rows[0][c]).Concat(difference.KeyIndexes.Select(i => rows[0][i]));
                statements.Add(new SyncStatement("UPDATE " + table + " SET " + set + " WHERE " + KeyCondition(difference, columns, changed.Count),
                    values.ToArray()));
            }
            statements.AddRange(Inserts(difference.Table2, difference.Columns, difference.OnlyIn1));
            return statements;
        }

        /// <summary>INSERT statements for the rows, between SET IDENTITY_INSERT ON and OFF for a table with an identity.</summary>
        public static List<SyncStatement> Inserts(TableData table, IList<string> columns, IList<object[]> rows)
        {
            var statements = new List<SyncStatement>();
            if (rows.Count == 0)
            {
                return statements;
            }
            string name = Escape(table.QuotedName);
            string columnList = string.Join(", ", columns.Select(c => Escape(SqlValue.QuoteName(c))));
            string valueList = string.Join(", ", columns.Select((c, i) => "{" + i + "}"));
            if (table.HasIdentity)
            {
                statements.Add(new SyncStatement("SET IDENTITY_INSERT " + name + " ON", new object[0]));
            }
            foreach (object[] row in rows)
            {
                statements.Add(new SyncStatement("INSERT INTO " + name + " (" + columnList + ") VALUES (" + valueList + ")", row));
            }
            if (table.HasIdentity)
            {
                statements.Add(new SyncStatement("SET IDENTITY_INSERT " + name + " OFF", new object[0]));
            }
            return statements;
        }

        /// <summary>Writes the synchronization script of the tables, in one transaction.</summary>
        public static void WriteScript(TextWriter writer, IEnumerable<TableDifference> differences)
        {
            writer.WriteLine("SET XACT_ABORT ON");
            writer.WriteLine("BEGIN TRANSACTION");
            foreach (TableDifference difference in differences)
            {
                foreach (SyncStatement statement in For(difference))
                {
                    writer.WriteLine(statement.ScriptText);
                }
            }
            writer.WriteLine("COMMIT TRANSACTION");
        }

        private static string KeyCondition(TableDifference difference, string[] columns, int firstValue)
        {
            return string.Join(" AND ", difference.KeyIndexes.Select((k, n) => columns[k] + " = {" + (firstValue + n) + "}"));
        }

        private static string Escape(string text)
        {
            return text.Replace("{", "{{").Replace("}", "}}");
        }
    }
}

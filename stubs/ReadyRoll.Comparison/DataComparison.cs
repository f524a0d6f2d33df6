// Stand-in for the comparison facade's data comparison (ReadyRoll.Comparison.IDataComparison and
// its table mappings): each included table's rows are read from both live databases with
// SqlClient, paired by primary key (or by every included column), and counted as insertions,
// deletions, updates and identical rows; the SQL provider writes the statements that make the
// second database's rows match the first's.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ReadyRoll.Comparison
{
    [Flags]
    public enum DatabaseDataDifferenceType
    {
        Insertions = 1,
        Deletions = 2,
        Updates = 4,
        Identical = 8,
        All = Insertions | Deletions | Updates | Identical
    }

    public interface IFieldMapping
    {
        bool Include { get; set; }

        IField Object1 { get; }

        IField Object2 { get; }
    }

    public interface ITableMapping
    {
        bool Include { get; set; }

        IDatabaseObject Object1 { get; }

        IDatabaseObject Object2 { get; }

        IEnumerable<IFieldMapping> FieldMappings { get; }
    }

    public interface ITableMappings : IEnumerable<ITableMapping>
    {
        IDataComparisonOptions Options { get; set; }

        void CreateMappings(IEnumerable<ITable> tables1, IEnumerable<ITable> tables2);
    }

    public interface IDifferencesSummary
    {
        /// <summary>Rows of the given kinds; with no argument, the rows that differ.</summary>
        long DifferenceCount(DatabaseDataDifferenceType type = DatabaseDataDifferenceType.Insertions | DatabaseDataDifferenceType.Deletions | DatabaseDataDifferenceType.Updates);
    }

    public interface IDatabaseDataDifference
    {
        string Name { get; }

        ITableMapping TableMapping { get; }

        IDifferencesSummary DifferencesSummary { get; }

        bool NeedsSynchronization { get; set; }
    }

    public interface IDataComparison
    {
        IDataComparisonOptions Options { get; set; }

        IEnumerable<IDatabaseDataDifference> TableDifferences { get; }

        void CompareDatabases(IDatabase database1, IDatabase database2, ITableMappings mappings);
    }

    public sealed class FieldMapping : IFieldMapping
    {
        public bool Include { get; set; } = true;

        public IField Object1 { get; set; }

        public IField Object2 { get; set; }
    }

    public sealed class TableMapping : ITableMapping
    {
        public bool Include { get; set; } = true;

        public IDatabaseObject Object1 { get; set; }

        public IDatabaseObject Object2 { get; set; }

        public List<FieldMapping> Fields { get; } = new List<FieldMapping>();

        public IEnumerable<IFieldMapping> FieldMappings => Fields;
    }

    public sealed class TableMappings : ITableMappings
    {
        private readonly List<ITableMapping> m_Mappings = new List<ITableMapping>();

        public TableMappings()
        {
        }

        public TableMappings(IDatabase database1, IDatabase database2)
        {
            CreateMappings(database1.Tables, database2.Tables);
        }

        public IDataComparisonOptions Options { get; set; }

        /// <summary>Pairs the tables of two databases by name, and their columns by name.</summary>
        public void CreateMappings(IEnumerable<ITable> tables1, IEnumerable<ITable> tables2)
        {
            var second = tables2.ToList();
            foreach (var table in tables1)
            {
                var other = second.FirstOrDefault(t => string.Equals(t.FullyQualifiedName, table.FullyQualifiedName, StringComparison.OrdinalIgnoreCase));
                second.Remove(other);
                var mapping = new TableMapping { Object1 = table, Object2 = other };
                foreach (var field in table.Fields)
                    mapping.Fields.Add(new FieldMapping { Object1 = field, Object2 = other?.Fields.FirstOrDefault(f => string.Equals(f.Name, field.Name, StringComparison.OrdinalIgnoreCase)) });
                m_Mappings.Add(mapping);
            }
            m_Mappings.AddRange(second.Select(t => new TableMapping { Object2 = t }));
        }

        public IEnumerator<ITableMapping> GetEnumerator() => m_Mappings.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class DatabaseDataDifference : IDatabaseDataDifference, IDifferencesSummary
    {
        public string Name => TableMapping.Object1.FullyQualifiedName;

        public ITableMapping TableMapping { get; set; }

        public IDifferencesSummary DifferencesSummary => this;

        public bool NeedsSynchronization { get; set; }

        public string[] Columns { get; set; }

        public string[] KeyColumns { get; set; }

        public List<object[]> Insertions { get; } = new List<object[]>();

        public List<object[]> Deletions { get; } = new List<object[]>();

        public List<object[]> Updates { get; } = new List<object[]>();

        public long IdenticalCount { get; set; }

        public long DifferenceCount(DatabaseDataDifferenceType type = DatabaseDataDifferenceType.Insertions | DatabaseDataDifferenceType.Deletions | DatabaseDataDifferenceType.Updates)
        {
            return (type.HasFlag(DatabaseDataDifferenceType.Insertions) ? Insertions.Count : 0)
                + (type.HasFlag(DatabaseDataDifferenceType.Deletions) ? Deletions.Count : 0)
                + (type.HasFlag(DatabaseDataDifferenceType.Updates) ? Updates.Count : 0)
                + (type.HasFlag(DatabaseDataDifferenceType.Identical) ? IdenticalCount : 0);
        }
    }

    public sealed class DataComparison : IDataComparison
    {
        private readonly List<IDatabaseDataDifference> m_Differences = new List<IDatabaseDataDifference>();

        public IDataComparisonOptions Options { get; set; } = Facade.DataComparisonOptions.DefaultFor("Data comparison");

        public IEnumerable<IDatabaseDataDifference> TableDifferences => m_Differences;

        public void CompareDatabases(IDatabase database1, IDatabase database2, ITableMappings mappings)
        {
            m_Differences.Clear();
            foreach (var mapping in mappings.Where(m => m.Include && m.Object1 != null && m.Object2 != null))
            {
                var fields = mapping.FieldMappings.Where(f => f.Include && f.Object1 != null && f.Object2 != null).ToList();
                var keys = fields.Where(f => (f.Object1 as Field)?.InPrimaryKey == true).ToList();
                var difference = new DatabaseDataDifference
                {
                    TableMapping = mapping, NeedsSynchronization = true,
                    Columns = fields.Select(f => f.Object1.Name).ToArray(),
                    KeyColumns = (keys.Count != 0 ? keys : fields).Select(f => f.Object1.Name).ToArray()
                };
                var keyIndexes = difference.KeyColumns.Select(k => Array.IndexOf(difference.Columns, k)).ToArray();
                var rows2 = _readRows((Database)database2, mapping.Object2, fields.Select(f => f.Object2.Name)).ToDictionary(r => _key(r, keyIndexes));
                foreach (var row in _readRows((Database)database1, mapping.Object1, difference.Columns))
                {
                    var key = _key(row, keyIndexes);
                    if (!rows2.TryGetValue(key, out var other))
                        difference.Insertions.Add(row);
                    else if (Enumerable.Range(0, row.Length).All(i => _same(row[i], other[i])))
                        difference.IdenticalCount++;
                    else
                        difference.Updates.Add(row);
                    rows2.Remove(key);
                }
                difference.Deletions.AddRange(rows2.Values);
                m_Differences.Add(difference);
            }
        }

        private bool _same(object a, object b)
        {
            var comparison = Options.ComparisonOptions;
            if (a is string sa && b is string sb)
            {
                if (comparison.Contains(Facade.DataComparisonOptions.Comparison.TrimTrailingSpaces))
                {
                    sa = sa.TrimEnd();
                    sb = sb.TrimEnd();
                }
                return string.Equals(sa, sb, comparison.Contains(Facade.DataComparisonOptions.Comparison.ForceBinaryCollation) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            }
            if (comparison.Contains(Facade.DataComparisonOptions.Comparison.TreatEmptyStringAsNull))
            {
                a = "".Equals(a) ? null : a;
                b = "".Equals(b) ? null : b;
            }
            return a is byte[] ba && b is byte[] bb ? ba.SequenceEqual(bb) : Equals(a, b);
        }

        private static string _key(object[] row, int[] keyIndexes)
        {
            return string.Join("\u0001", keyIndexes.Select(i => Facade.SqlProvider.Literal(row[i])));
        }

        private static IEnumerable<object[]> _readRows(Database database, IDatabaseObject table, IEnumerable<string> columns)
        {
            if (database.ConnectionString == null)
                throw new InvalidOperationException("Data can only be compared between databases registered from a live connection.");
            using (var connection = new SqlConnection(database.ConnectionString))
            using (var command = new SqlCommand($"SELECT {string.Join(", ", columns.Select(c => "[" + c.Replace("]", "]]") + "]"))} FROM [{table.Owner.Replace("]", "]]")}].[{table.Name.Replace("]", "]]")}]", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
                    }
                    return rows;
                }
            }
        }
    }
}

namespace ReadyRoll.Comparison.Facade
{
    public interface IMigrationSql
    {
        void SaveToFile(string path);
    }

    public interface ISqlProvider
    {
        IDataComparisonOptions Options { get; set; }

        /// <summary>Held while the script is generated.</summary>
        IDisposable Block { get; }

        IMigrationSql GetMigrationSql(IDataComparison comparison, bool selectedOnly);
    }

    public sealed class SqlProvider : ISqlProvider, IDisposable
    {
        private sealed class MigrationSql : IMigrationSql
        {
            public string Text;

            public void SaveToFile(string path) => File.WriteAllText(path, Text, Encoding.UTF8);
        }

        public IDataComparisonOptions Options { get; set; } = DataComparisonOptions.DefaultFor("Data comparison");

        public IDisposable Block => this;

        public void Dispose()
        {
        }

        public IMigrationSql GetMigrationSql(IDataComparison comparison, bool selectedOnly)
        {
            var transactions = !Options.SqlOptions.Contains(DataComparisonOptions.Sql.DontUseTransactions);
            var sql = new StringBuilder();
            if (!Options.SqlOptions.Contains(DataComparisonOptions.Sql.DontOutputComments))
                sql.AppendLine("/*").AppendLine($"Data synchronization script ({Options.Name})").AppendLine("*/");
            sql.AppendLine("SET NUMERIC_ROUNDABORT OFF").AppendLine("GO");
            sql.AppendLine("SET ANSI_PADDING, ANSI_WARNINGS, CONCAT_NULL_YIELDS_NULL, ARITHABORT, QUOTED_IDENTIFIER, ANSI_NULLS ON").AppendLine("GO");
            if (transactions)
                sql.AppendLine("SET XACT_ABORT ON").AppendLine("GO").AppendLine("SET TRANSACTION ISOLATION LEVEL SERIALIZABLE").AppendLine("GO").AppendLine("BEGIN TRANSACTION");
            foreach (var difference in comparison.TableDifferences.Cast<DatabaseDataDifference>().Where(d => d.NeedsSynchronization || !selectedOnly))
            {
                var table = difference.TableMapping.Object1.FullyQualifiedName;
                var columns = difference.Columns.Select(c => "[" + c.Replace("]", "]]") + "]").ToArray();
                var keys = difference.KeyColumns.Select(k => Array.IndexOf(difference.Columns, k)).ToArray();
                string where(object[] row) => string.Join(" AND ", keys.Select(i => row[i] == null ? $"{columns[i]} IS NULL" : $"{columns[i]} = {Literal(row[i])}"));
                if (difference.Deletions.Count != 0)
                    sql.AppendLine($"PRINT(N'Delete rows from {table}')");
                foreach (var row in difference.Deletions)
                    sql.AppendLine($"DELETE FROM {table} WHERE {where(row)}");
                if (difference.Updates.Count != 0)
                    sql.AppendLine($"PRINT(N'Update rows in {table}')");
                foreach (var row in difference.Updates)
                    sql.AppendLine($"UPDATE {table} SET {string.Join(", ", Enumerable.Range(0, columns.Length).Where(i => !keys.Contains(i)).Select(i => $"{columns[i]} = {Literal(row[i])}"))} WHERE {where(row)}");
                if (difference.Insertions.Count != 0)
                    sql.AppendLine($"PRINT(N'Add rows to {table}')");
                foreach (var row in difference.Insertions)
                    sql.AppendLine($"INSERT INTO {table} ({string.Join(", ", columns)}) VALUES ({string.Join(", ", row.Select(Literal))})");
            }
            if (transactions)
                sql.AppendLine("COMMIT TRANSACTION").AppendLine("GO");
            return new MigrationSql { Text = sql.ToString() };
        }

        /// <summary>A value written as a T-SQL literal.</summary>
        public static string Literal(object value)
        {
            switch (value)
            {
                case null: return "NULL";
                case string s: return "N'" + s.Replace("'", "''") + "'";
                case bool b: return b ? "1" : "0";
                case byte[] bytes: return "0x" + Convert.ToHexString(bytes);
                case DateTime d: return "'" + d.ToString("yyyy-MM-ddTHH:mm:ss.fffffff", CultureInfo.InvariantCulture) + "'";
                case DateTimeOffset o: return "'" + o.ToString("o", CultureInfo.InvariantCulture) + "'";
                case Guid g: return "'" + g + "'";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            }
            return "N'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}

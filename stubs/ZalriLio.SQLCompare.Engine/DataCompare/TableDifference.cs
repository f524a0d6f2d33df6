// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): the rows of a
// table that two sources share, compared by primary key over the columns both hold.
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class TableDifference
    {
        private TableDifference(TableData table1, TableData table2, List<string> columns, List<int> keyIndexes)
        {
            Table1 = table1;
            Table2 = table2;
            Columns = columns;
            KeyIndexes = keyIndexes;
        }

        public TableData Table1 { get; }

        public TableData Table2 { get; }

        /// <summary>The columns both tables hold, in the first table's order; the rows below hold these.</summary>
        public List<string> Columns { get; }

        /// <summary>The indexes in Columns of the first table's primary key.</summary>
        public List<int> KeyIndexes { get; }

        /// <summary>Every row of the first table, ordered by key.</summary>
        public List<object[]> Rows1 { get; } = new List<object[]>();

        public List<object[]> OnlyIn1 { get; } = new List<object[]>();

        public List<object[]> OnlyIn2 { get; } = new List<object[]>();

        /// <summary>Rows with the same key and other values: the first table's row, then the second's.</summary>
        public List<object[][]> Different { get; } = new List<object[][]>();

        public int IdenticalCount { get; private set; }

        public bool IsIdentical
        {
            get { return OnlyIn1.Count == 0 && OnlyIn2.Count == 0 && Different.Count == 0; }
        }

        /// <summary>
        /// Compares the rows of two tables by the first table's primary key, or returns null when the
        /// first table has no primary key or the second lacks one of its columns.
        /// </summary>
        public static TableDifference Compare(TableData table1, TableData table2)
        {
            var columns = table1.Columns.Where(c => table2.IndexOf(c) >= 0).ToList();
            var keyIndexes = table1.KeyColumns.Select(k => columns.FindIndex(c => string.Equals(c, k, System.StringComparison.OrdinalIgnoreCase))).ToList();
            if (keyIndexes.Count == 0 || keyIndexes.Contains(-1))
            {
                return null;
            }

            var difference = new TableDifference(table1, table2, columns, keyIndexes);
            var rows2 = new Dictionary<string, object[]>();
            foreach (object[] row in Project(table2, columns))
            {
                rows2[difference.KeyOf(row)] = row;
            }

            difference.Rows1.AddRange(Project(table1, columns));
            difference.Rows1.Sort(difference.CompareKeys);
            foreach (object[] row1 in difference.Rows1)
            {
                string key = difference.KeyOf(row1);
                object[] row2;
                if (!rows2.TryGetValue(key, out row2))
                {
                    difference.OnlyIn1.Add(row1);
                    continue;
                }
                rows2.Remove(key);
                if (Enumerable.Range(0, columns.Count).All(i => SqlValue.AreEqual(row1[i], row2[i])))
                {
                    difference.IdenticalCount++;
                }
                else
                {
                    difference.Different.Add(new[] { row1, row2 });
                }
            }
            difference.OnlyIn2.AddRange(rows2.Values);
            difference.OnlyIn2.Sort(difference.CompareKeys);
            return difference;
        }

        public string KeyOf(object[] row)
        {
            return string.Join("\u0001", KeyIndexes.Select(i => SqlValue.KeyText(row[i])));
        }

        private int CompareKeys(object[] x, object[] y)
        {
            foreach (int i in KeyIndexes)
            {
                int result = SqlValue.Compare(x[i], y[i]);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        private static IEnumerable<object[]> Project(TableData table, List<string> columns)
        {
            int[] indexes = columns.Select(table.IndexOf).ToArray();
            return table.Rows.Select(row => indexes.Select(i => row[i]).ToArray());
        }
    }
}

// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): a table of a
// data source, with its columns, primary key and rows.
using System;
using System.Collections.Generic;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public class TableData
    {
        public TableData(string schema, string name)
        {
            Schema = schema;
            Name = name;
        }

        public string Schema { get; }

        public string Name { get; }

        /// <summary>schema.name, as the tables of two sources are mapped and filtered by.</summary>
        public string FullName
        {
            get { return Schema + "." + Name; }
        }

        public string QuotedName
        {
            get { return SqlValue.QuoteName(Schema) + "." + SqlValue.QuoteName(Name); }
        }

        /// <summary>The columns whose values are compared, in table order.</summary>
        public List<string> Columns { get; } = new List<string>();

        /// <summary>The primary key's columns, in key order.</summary>
        public List<string> KeyColumns { get; } = new List<string>();

        public bool HasIdentity { get; set; }

        /// <summary>The rows, each value at its column's index in Columns.</summary>
        public List<object[]> Rows { get; } = new List<object[]>();

        public int IndexOf(string column)
        {
            return Columns.FindIndex(c => string.Equals(c, column, StringComparison.OrdinalIgnoreCase));
        }
    }
}

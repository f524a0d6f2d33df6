// Stand-in for the comparison engine's SQL value (ZalriLio.SQLCompare.Engine): a value read from
// the database, with the name of its SQL type.

using System;

namespace ZalriLio.SQLCompare.Engine
{
    public class SqlValue
    {
        public SqlValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public string GetSQLTypeString()
        {
            return Value == null || Value is DBNull ? "DBNull" : Value.GetType().Name;
        }

        public override string ToString()
        {
            return Value == null ? "" : Convert.ToString(Value);
        }
    }
}

// Stand-in for the comparison engine's data comparison (SQL Data Compare's engine): column values
// as both kinds of source hold them (null, long, decimal, double, string, byte[]), compared,
// ordered and written as T-SQL literals.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace ZalriLio.SQLCompare.Engine.DataCompare
{
    public static class SqlValue
    {
        public static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>A value read from a live database, in the form a data script's literal gives.</summary>
        public static object FromDatabase(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return null;
                case bool b:
                    return b ? 1L : 0L;
                case byte _:
                case short _:
                case int _:
                case long _:
                    return Convert.ToInt64(value);
                case float _:
                case double _:
                    return Convert.ToDouble(value);
                case decimal _:
                case string _:
                case byte[] _:
                    return value;
                case DateTime dateTime:
                    return dateTime.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
                case DateTimeOffset dateTimeOffset:
                    return dateTimeOffset.ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFFzzz", CultureInfo.InvariantCulture);
                case Guid guid:
                    return guid.ToString().ToUpperInvariant();
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The value of a literal in a data script's INSERT statement.</summary>
        public static object FromLiteral(ScalarExpression expression)
        {
            switch (expression)
            {
                case NullLiteral _:
                    return null;
                case IntegerLiteral integer:
                    return long.Parse(integer.Value, CultureInfo.InvariantCulture);
                case NumericLiteral numeric:
                    return decimal.Parse(numeric.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                case RealLiteral real:
                    return double.Parse(real.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                case StringLiteral literal:
                    return literal.Value;
                case BinaryLiteral binary:
                    string hex = binary.Value.Substring(2);
                    return Convert.FromHexString(hex.Length % 2 == 0 ? hex : "0" + hex);
                case ParenthesisExpression parenthesis:
                    return FromLiteral(parenthesis.Expression);
                case UnaryExpression unary when unary.UnaryExpressionType == UnaryExpressionType.Negative:
                    object operand = FromLiteral(unary.Expression);
                    switch (operand)
                    {
                        case long l: return -l;
                        case decimal m: return -m;
                        case double d: return -d;
                    }
                    break;
                case UnaryExpression unary when unary.UnaryExpressionType == UnaryExpressionType.Positive:
                    return FromLiteral(unary.Expression);
            }
            string text = string.Join("", expression.ScriptTokenStream
                .Skip(expression.FirstTokenIndex)
                .Take(expression.LastTokenIndex - expression.FirstTokenIndex + 1)
                .Select(t => t.Text));
            throw new InvalidDataException(string.Format("The value {0} (line {1}) is not a literal.", text, expression.StartLine));
        }

        public static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                    return "NULL";
                case string text:
                    return "N'" + text.Replace("'", "''") + "'";
                case byte[] bytes:
                    return "0x" + Convert.ToHexString(bytes);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case long _:
                case decimal _:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                default:
                    return ToLiteral(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Orders values: NULL first, numbers by value, other values by their text (ordinal).</summary>
        public static int Compare(object x, object y)
        {
            if (x == null || y == null)
            {
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            }
            if (IsNumber(x) && IsNumber(y))
            {
                if (x is double || y is double)
                {
                    return Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
                }
                return Convert.ToDecimal(x).CompareTo(Convert.ToDecimal(y));
            }
            return string.CompareOrdinal(ToLiteral(x), ToLiteral(y));
        }

        public static bool AreEqual(object x, object y)
        {
            return Compare(x, y) == 0;
        }

        /// <summary>The text a value is keyed by: equal values give the same text.</summary>
        public static string KeyText(object value)
        {
            if (value is long || value is decimal)
            {
                // Dividing by 1.000... drops trailing zeros, so 1 and 1.00 key alike.
                return (Convert.ToDecimal(value) / 1.000000000000000000000000000000000m).ToString(CultureInfo.InvariantCulture);
            }
            return ToLiteral(value);
        }

        private static bool IsNumber(object value)
        {
            return value is long || value is decimal || value is double;
        }
    }
}

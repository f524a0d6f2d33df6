using System;
using System.Data;

namespace DataStreams.Common
{
	/// <summary>
	/// A column of a data reader: the .NET type that its text values are read as.
	/// </summary>
	public abstract class DataReaderColumn
	{
		internal Type					type;
		internal DbType					dbType;

		/// <param name="dataType">The full name of a .NET type, such as "System.Int32".</param>
		/// <exception cref="ArgumentException"><c>dataType</c> is null or empty -or- names no type.</exception>
		protected DataReaderColumn(string dataType)
		{
			if (dataType == null || dataType.Length == 0)
				throw new ArgumentException("Data type can not be null or empty.", "dataType");
			type = Type.GetType(dataType, false);
			if (type == null)
				throw new ArgumentException("Data type " + dataType + " is not a valid data type.", "dataType");
			dbType = GetDbType(type);
		}

		private static DbType GetDbType(Type type)
		{
			if (type == typeof(Guid))
				return DbType.Guid;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.String: return DbType.String;
				case TypeCode.Char: return DbType.StringFixedLength;
				case TypeCode.Boolean: return DbType.Boolean;
				case TypeCode.Byte: return DbType.Byte;
				case TypeCode.SByte: return DbType.SByte;
				case TypeCode.Int16: return DbType.Int16;
				case TypeCode.Int32: return DbType.Int32;
				case TypeCode.Int64: return DbType.Int64;
				case TypeCode.UInt16: return DbType.UInt16;
				case TypeCode.UInt32: return DbType.UInt32;
				case TypeCode.UInt64: return DbType.UInt64;
				case TypeCode.Single: return DbType.Single;
				case TypeCode.Double: return DbType.Double;
				case TypeCode.Decimal: return DbType.Decimal;
				case TypeCode.DateTime: return DbType.DateTime;
				default: return DbType.Object;
			}
		}
	}
}

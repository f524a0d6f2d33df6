using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace DataStreams.Common
{
	/// <summary>
	/// An <see cref="IDataReader"/> over a <see cref="ReaderBase"/>: one field for each column in
	/// the column collection, its text value read as the column's data type.
	/// </summary>
	public abstract class DataReaderBase : IDataReader
	{
		protected ReaderBase					reader;
		protected DataReaderColumnCollection	columns;
		private string[]						names;
		private Hashtable						ordinals;
		private bool							disposed;

		protected DataReaderBase(ReaderBase reader, DataReaderColumnCollection columns)
		{
			this.reader = reader;
			this.columns = columns;
		}

		/// <summary>
		/// Gets or sets the column collection associated with this data reader.
		/// </summary>
		public DataReaderColumnCollection Columns
		{
			get
			{
				CheckDisposed();
				return columns;
			}
			set
			{
				columns = value;
			}
		}

		/// <summary>
		/// Prepares the reader before the first record; <c>names</c> holds the column names given
		/// so far, null where none was given, and may be filled in.
		/// </summary>
		protected abstract void Initialize(string[] names);

		/// <summary>
		/// Determines whether a text value of the specified column is DBNull.
		/// </summary>
		protected abstract bool IsDBNull(int i, string columnValue);

		protected void CheckDisposed()
		{
			if (disposed)
				throw new ObjectDisposedException(GetType().FullName, "This object has been previously disposed. Methods on this object can no longer be called.");
		}

		/// <summary>
		/// Takes the names from the column collection and lets the reader complete them, once,
		/// when the first record or name is asked for.
		/// </summary>
		private void EnsureInitialized()
		{
			CheckDisposed();
			if (names != null)
				return;
			string[] columnNames = new string[columns.Count];
			for (int i = 0; i < columnNames.Length; i++)
				columnNames[i] = columns.GetName(i);
			Initialize(columnNames);
			ordinals = new Hashtable(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < columnNames.Length; i++)
			{
				if (columnNames[i] != null && !ordinals.ContainsKey(columnNames[i]))
					ordinals[columnNames[i]] = i;
			}
			names = columnNames;
		}

		#region IDataReader

		public bool Read()
		{
			EnsureInitialized();
			return reader.ReadRecord();
		}

		public bool NextResult()
		{
			return false;
		}

		public int Depth
		{
			get
			{
				return 0;
			}
		}

		public int RecordsAffected
		{
			get
			{
				return -1;
			}
		}

		public bool IsClosed
		{
			get
			{
				return disposed;
			}
		}

		public DataTable GetSchemaTable()
		{
			EnsureInitialized();
			DataTable schema = new DataTable("SchemaTable");
			schema.Columns.Add(SchemaTableColumn.ColumnName, typeof(string));
			schema.Columns.Add(SchemaTableColumn.ColumnOrdinal, typeof(int));
			schema.Columns.Add(SchemaTableColumn.ColumnSize, typeof(int));
			schema.Columns.Add(SchemaTableColumn.DataType, typeof(Type));
			schema.Columns.Add(SchemaTableColumn.AllowDBNull, typeof(bool));
			for (int i = 0; i < columns.Count; i++)
				schema.Rows.Add(GetName(i), i, -1, GetFieldType(i), true);
			return schema;
		}

		public void Close()
		{
			Dispose();
		}

		public void Dispose()
		{
			if (!disposed)
			{
				reader.Close();
				disposed = true;
			}
		}

		#endregion

		#region IDataRecord

		public int FieldCount
		{
			get
			{
				CheckDisposed();
				return columns.Count;
			}
		}

		public string GetName(int i)
		{
			EnsureInitialized();
			return names[i] ?? "";
		}

		public int GetOrdinal(string name)
		{
			EnsureInitialized();
			object ordinal = name == null ? null : ordinals[name];
			if (ordinal == null)
				throw new IndexOutOfRangeException("No column is named " + name + ".");
			return (int)ordinal;
		}

		public Type GetFieldType(int i)
		{
			CheckDisposed();
			return columns[i].type;
		}

		public string GetDataTypeName(int i)
		{
			return GetFieldType(i).Name;
		}

		public bool IsDBNull(int i)
		{
			CheckDisposed();
			return IsDBNull(i, reader[i]);
		}

		/// <summary>
		/// Gets the value of the field as its column's type, or DBNull.
		/// </summary>
		public object GetValue(int i)
		{
			CheckDisposed();
			string value = reader[i];
			if (IsDBNull(i, value))
				return DBNull.Value;
			Type type = columns[i].type;
			if (type == typeof(string))
				return value;
			if (type == typeof(Guid))
				return new Guid(value);
			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		public int GetValues(object[] values)
		{
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public object this[int i]
		{
			get
			{
				return GetValue(i);
			}
		}

		public object this[string name]
		{
			get
			{
				return GetValue(GetOrdinal(name));
			}
		}

		public string GetString(int i)
		{
			object value = GetValue(i);
			if (value == DBNull.Value)
				throw new InvalidCastException("Column " + i + " is DBNull.");
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public bool GetBoolean(int i)
		{
			return Convert.ToBoolean(GetValue(i), CultureInfo.InvariantCulture);
		}

		public byte GetByte(int i)
		{
			return Convert.ToByte(GetValue(i), CultureInfo.InvariantCulture);
		}

		public char GetChar(int i)
		{
			return Convert.ToChar(GetValue(i), CultureInfo.InvariantCulture);
		}

		public short GetInt16(int i)
		{
			return Convert.ToInt16(GetValue(i), CultureInfo.InvariantCulture);
		}

		public int GetInt32(int i)
		{
			return Convert.ToInt32(GetValue(i), CultureInfo.InvariantCulture);
		}

		public long GetInt64(int i)
		{
			return Convert.ToInt64(GetValue(i), CultureInfo.InvariantCulture);
		}

		public float GetFloat(int i)
		{
			return Convert.ToSingle(GetValue(i), CultureInfo.InvariantCulture);
		}

		public double GetDouble(int i)
		{
			return Convert.ToDouble(GetValue(i), CultureInfo.InvariantCulture);
		}

		public decimal GetDecimal(int i)
		{
			return Convert.ToDecimal(GetValue(i), CultureInfo.InvariantCulture);
		}

		public DateTime GetDateTime(int i)
		{
			return Convert.ToDateTime(GetValue(i), CultureInfo.InvariantCulture);
		}

		public Guid GetGuid(int i)
		{
			object value = GetValue(i);
			return value is Guid ? (Guid)value : new Guid((string)value);
		}

		/// <summary>
		/// Copies characters of the field's text, from <c>fieldoffset</c>, into the buffer.
		/// </summary>
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
		{
			string value = GetString(i);
			if (buffer == null)
				return value.Length;
			int count = (int)Math.Max(0, Math.Min(length, value.Length - fieldoffset));
			value.CopyTo((int)fieldoffset, buffer, bufferoffset, count);
			return count;
		}

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
		{
			throw new NotSupportedException("Text data has no binary fields.");
		}

		public IDataReader GetData(int i)
		{
			throw new NotSupportedException("Text data has no nested data.");
		}

		#endregion
	}
}

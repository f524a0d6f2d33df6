using System;

namespace DataStreams.FixedWidth
{
	public sealed class FixedWidthWriter : Common.WriterBase
	{
		private int curCol = 0;
		private UserSettings settings = new UserSettings();
		private ColumnCollection columns = new ColumnCollection();
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="fileName">The name of the output file</param>
		/// <param name="encoding">The encoding to use for the output file</param>
		public FixedWidthWriter(string fileName, System.Text.Encoding encoding)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName", "File name can not be null.");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding", "Encoding can not be null.");
			}
			this.fileName = fileName;
			this.encoding = encoding;
			Init();
		}
		/// <summary>
		/// Constructor taking a file name, using the system's default encoding.
		/// </summary>
		/// <param name="fileName">The name of the output file</param>
		public FixedWidthWriter(string fileName) : this(fileName, System.Text.Encoding.Default)
		{
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="outputStream">The stream to write out to</param>
		public FixedWidthWriter(System.IO.TextWriter outputStream)
		{
			if (outputStream == null)
			{
				throw new ArgumentNullException("outputStream", "Output stream can not be null.");
			}
			this.outputStream = outputStream;
			initialized = true;
		}
		/// <summary>
		/// Constructor that implicitly creates a StreamWriter which will be used for writing
		/// </summary>
		/// <param name="outputStream">The stream to write to</param>
		/// <param name="encoding">The encoding to use for the StreamWriter</param>
		public FixedWidthWriter(System.IO.Stream outputStream, System.Text.Encoding encoding) :
			this(new System.IO.StreamWriter(outputStream, encoding))
		{
		}


		/// <summary>
		/// User defined settings
		/// </summary>
		public UserSettings Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// A collection of columns for this writer
		/// </summary>
		public ColumnCollection Columns
		{
			get
			{
				return columns;
			}
			set
			{
				columns = value;
			}
		}
		/// <summary>
		/// A class for the collection of columns metadata for this writer
		/// </summary>
		public sealed class ColumnCollection : Common.NamedColumnCollection
		{
			/// <summary>
			/// Adds a new column to the column collection
			/// </summary>
			/// <param name="column"></param>
			public void Add(Column column)
			{
				base.Add(column);
			}
			/// <summary>
			/// Adds a new column to the collection
			/// </summary>
			/// <param name="width">Width of the column</param>
			public void Add(int width)
			{
				base.Add(new Column(width));
			}
			/// <summary>
			/// Adds a new column to the collection
			/// </summary>
			/// <param name="width">Width of the column</param>
			/// <param name="columnName">Name of the column</param>
			public void Add(int width, string columnName)
			{
				base.Add(new Column(width), columnName);
			}
            /// <summary>
            /// Adds a new column to the collection
            /// </summary>
            /// <param name="column">Column to add</param>
            /// <param name="columnName">Name of the column</param>
            public void Add(Column column, string columnName)
			{
				base.Add(column, columnName);
			}
			/// <summary>
			/// Indexer for he collection returns the column at the specified index
			/// </summary>
			public Column this[int i]
			{
				get
				{
					return base[i] as Column;
				}
				set
				{
					base[i] = value;
				}
			}
			/// <summary>
			/// Indexer for he collection returns the column with the specified name
			/// </summary>
			public Column this[string columnName]
			{
				get
				{
					return base[columnName] as Column;
				}
				set
				{
					base[columnName] = value;
				}
			}
		}
		/// <summary>
		/// This class stores column specific information such as width, alignment, etc.
		/// </summary>
		public sealed class Column
		{
			internal char paddingChar = ' ';
			internal int width;
			internal TextAlignment alignment;
			public Column(int width)
			{
				this.width = width;
			}
			public TextAlignment Alignment
			{
				get
				{
					return alignment;
				}
				set
				{
					alignment = value;
				}
			}
			public char PaddingChar
			{
				get
				{
					return paddingChar;
				}
				set
				{
					paddingChar = value;
				}
			}
			public int Width
			{
				get
				{
					return width;
				}
				set
				{
					width = value;
				}
			}
		}
		/// <summary>
		/// A class that contains user defined options for the writing process.
		/// </summary>
		public class UserSettings
		{
			internal char recordDelimiter;
			internal bool recordDelimiterSet;
			internal bool writeDelimiter = true;
			internal UserSettings() {}
			public char RecordDelimiter
			{
				get
				{
					return this.recordDelimiter;
				}
				set
				{
					this.recordDelimiter = value;
					this.recordDelimiterSet = true;
				}
			}
			public bool UseRecordDelimiter
			{
				get
				{
					return writeDelimiter;
				}
				set
				{
					writeDelimiter = value;
				}
			}
		}
		/// <summary>
		/// Writes out the value for the next column
		/// </summary>
		/// <param name="content">The value to write out</param>
		public void Write(string content)
		{
			CheckDisposed();
			if (content == null)
			{
				content = "";
			}
			// Values beyond the defined column count are silently dropped.
			if (curCol < columns.Count)
			{
				Column col = columns[curCol++];
				// Values that are too long are truncated to the column width, which keeps every
				// record aligned to the fixed layout.
				if (content.Length > col.Width)
				{
					content = content.Substring(0, col.Width);
				}
				else
				{
					if (col.Alignment == TextAlignment.Left)
					{
						content = content.PadRight(col.Width, col.PaddingChar);
					}
					else
					{
						content = content.PadLeft(col.Width, col.PaddingChar);
					}
				}
				outputStream.Write(content);
			}
		}
		/// <summary>
		/// DataTable columns are matched to writer columns by position. A cell value of DBNull is
		/// written as its ToString text.
		/// </summary>
		public void WriteAll(System.Data.DataTable data)
		{
			if (data != null)
			{
				int colLength = data.Columns.Count;
				int curCol = 0;
				foreach (System.Data.DataRow row in data.Rows)
				{
					// EndRecord pads any missing trailing columns, and Write ignores extra
					// columns, so a DataTable with a different column count still produces
					// full-width records.
					for (curCol=0; curCol<colLength; curCol++)
					{
						Write(row[curCol].ToString());
					}
					EndRecord();
				}
				outputStream.Flush();
			}
		}
		/// <summary>
		/// Writes out the column data values from the object array provided.
		/// </summary>
		/// <param name="values">The values to write out for each respective column
		/// or null to write out an empty record.</param>
		public void WriteRecord(string[] values)
		{
			// A null or empty array writes nothing, not even a record delimiter.
			if (values != null)
			{
				if (values.Length > 0)
				{
					int i=0;
					for (i=0; i<values.Length; i++)
					{
						Write(values[i]);
					}
					EndRecord();
				}
			}
		}
		/// <summary>
		/// Ends a record
		/// </summary>
		public void EndRecord()
		{
			CheckDisposed();
			// Missing trailing columns are filled with padding, so every record is the full fixed
			// width.
			while (curCol < columns.Count)
			{
				Write("");
			}
			if (settings.writeDelimiter)
			{
				// A character set through RecordDelimiter replaces the platform newline. Setting
				// RecordDelimiter is the only way to make recordDelimiterSet true.
				if (settings.recordDelimiterSet)
				{
					outputStream.Write(settings.recordDelimiter);
				}
				else
				{
					outputStream.WriteLine();
				}
			}
			curCol = 0;
		}
		
		#region DISPOSING
		/// <summary>
		/// Frees all the resources held by the Writer and releases the used memory.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					encoding = null;
				}
				if (disposing && initialized)
				{
					// Disposing the writer also disposes the TextWriter that was passed in or
					// created by the constructor.
					outputStream.Dispose();
				}
				outputStream = null;
				disposed = true;
			}
		}
		~FixedWidthWriter()
		{
			Dispose(false);
		}
		#endregion DISPOSING
	}
}

using System;
using System.Text;

namespace DataStreams.FixedWidth
{
	public sealed class FixedWidthReader : Common.ReaderBase
	{
		private System.IO.TextReader reader;
		private string readFileName;
		private Encoding enc;
		private bool detectEncodingFromByteOrderMarks;
		private bool readerInitialized;
		public FixedWidthReader(string fileName, Encoding encoding)	: this()
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName", "File name can not be null.");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding", "Encoding can not be null.");
			}
			if (!System.IO.File.Exists(fileName))
			{
				throw new System.IO.FileNotFoundException("File "+fileName+" does not exist.");
			}
			readFileName = fileName;
			enc = encoding;
		}
		/// <summary>
		/// Only this constructor lets the StreamReader it creates detect the encoding from a
		/// byte order mark.
		/// </summary>
		public FixedWidthReader(string fileName) : this(fileName, Encoding.Default)
		{
			detectEncodingFromByteOrderMarks = true;
		}
		public FixedWidthReader(System.IO.TextReader inputStream) : this()
		{
			if (inputStream == null)
			{
				throw new ArgumentNullException("inputStream", "Input stream can not be null.");
			}
			reader = inputStream;
			readerInitialized = true;
		}
		/// <summary>
		/// The StreamReader is created with byte-order-mark detection turned off, so the given
		/// encoding is always used.
		/// </summary>
		public FixedWidthReader(System.IO.Stream inputStream, Encoding encoding) 
			: this(new System.IO.StreamReader(inputStream, encoding, false))
		{
		}
		private FixedWidthReader()
		{
			ClearTempData();
		}
		private struct BufferSizes
		{
			public static int RecordBufferSize = 1024;
			public static int RawBufferFactor = 10;
			public static int FieldBufferSize = 50;
		}
		private struct RecordBuffer
		{
			public char[]		chars;
			public int			position;
			public int			length;
			public int			recordStart;

			public static RecordBuffer Create()
			{
				RecordBuffer temp = new RecordBuffer();
				temp.chars = new char[BufferSizes.RecordBufferSize];
				temp.position = 0;
				temp.length = 0;
				temp.recordStart = 0;
				return temp;
			}
		}
		private RecordBuffer rec = RecordBuffer.Create();

		private struct FieldBuffer
		{
			public char[] chars;
			public int count;

			public static FieldBuffer Create()
			{
				FieldBuffer temp = new FieldBuffer();
				temp.chars = new char[BufferSizes.FieldBufferSize];
				temp.count = 0;
				return temp;
			}
		}
		private FieldBuffer val = FieldBuffer.Create();

		private struct RawRecordBuffer
		{
			public char[] chars;
			public int count;
			public static RawRecordBuffer Create()
			{
				RawRecordBuffer temp = new RawRecordBuffer();
				temp.chars = new char[BufferSizes.FieldBufferSize*BufferSizes.RawBufferFactor];
				temp.count = 0;
				return temp;
			}
		}
		private RawRecordBuffer recBuff = RawRecordBuffer.Create();
		/// <summary>
		/// Columns collection class
		/// </summary>
		public class ColumnCollection : Common.NamedColumnCollection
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
		private ColumnCollection columns = new ColumnCollection();
		/// <summary>
		/// This class stores column specific information such as width, alignment, etc.
		/// </summary>
		public sealed class Column
		{
			internal char paddingChar = ' ';
			internal int width;
			internal bool trimPadding = true;
			internal int minLength;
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
			public bool TrimPadding
			{
				get
				{
					return trimPadding;
				}
				set
				{
					trimPadding = value;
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
			public int MinLength
			{
				get
				{
					return minLength;
				}
				set
				{
					minLength = value;
				}
			}
		}
		/// <summary>
		/// A class that contains user defined options for the reading process.
		/// </summary>
		public class UserSettings
		{
			internal bool captureRawRecordEnabled = true;
			internal UserSettings() {}
			public bool CaptureRawRecord
			{
				get
				{
					return captureRawRecordEnabled;
				}
				set
				{
					captureRawRecordEnabled = value;
				}
			}
		}
		private UserSettings settings = new UserSettings();
		private string rawRecord = "";
		private bool readEnded = false;

		/// <summary>
		/// User settings
		/// </summary>
		public UserSettings Settings
		{
			get
			{
				return settings;
			}
		}
		/// <summary>
		/// The raw un-parsed record before it is split into columns. Note that this
		/// property only returns valid data for the current record if the CaptureRawRecord property
		/// for the Settings property is true. Otherwise, it will return an empty string.
		/// </summary>
		public string RawRecord
		{	
			get
			{
				return rawRecord;
			}
		}
		/// <summary>
		/// Reader columns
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
		/// Indexer for the current row
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				CheckDisposed();
				return this[columns.GetIndex(columnName)];
			}
		}
		/// <summary>
		/// Parses the string
		/// </summary>
		/// <param name="data">The data to parse</param>
		/// <returns>A FixedWidthReader object that you can read.</returns>
		public static FixedWidthReader Parse(string data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data", "Data can not be null.");
			}
			return new FixedWidthReader(new System.IO.StringReader(data));
		}
		/// <summary>
		/// Clears the temporary reader data
		/// </summary>
		private void ClearTempData()
		{
            for (int cnt = 0; cnt < this.values.Length; cnt++)
            {
                this.values[cnt] = "";
            }
		}
		
		public System.Data.DataTable ReadToEnd(ulong maxRecords)
		{
			System.Data.DataTable data = new System.Data.DataTable();
			data.BeginLoadData();
			for (int i=0; i<columns.Count; i++)
			{
				data.Columns.Add("Column"+(i+1));
			}
			// Named columns take the position that their index gives. Unnamed columns keep the
			// generated "ColumnN" name.
			foreach (string colName in columns.Names)
			{
				data.Columns[columns.GetIndex(colName)].ColumnName = colName;
			}
			bool useMax = maxRecords != 0;
			System.Data.DataRowCollection rows = data.Rows;
			// A maxRecords value of 0 means no limit. currentRecord counts all records read by
			// this reader, including records read before this call.
			while ((!useMax || currentRecord < maxRecords) && ReadRecord())
			{
				rows.Add(Values);
			}
			data.EndLoadData();
			return data;
		}
		public System.Data.DataTable ReadToEnd()
		{
			return ReadToEnd(0);
		}
		/// <summary>
		/// Reads the next record set
		/// </summary>
		/// <returns>True if another record set exists to read, false if no other record set
		/// exists.</returns>
		public override bool ReadRecord()
		{
			CheckDisposed();
			// whether or not the record been completely read
			bool eorFound = false;
			if (!readEnded)
			{
				if (columns.Count == 0)
				{
					throw new InvalidOperationException("At least one column must exist in the column collection. Columns may be added to the collection using the Columns property and its Add method.");
				}
				// Parse off any remaining EOLs
				bool moreEols = false;
				if (rec.length > 0)
				{
					moreEols = true;
					do
					{
						if (rec.position == rec.length)
						{
							CheckBuff();
						}
						else
						{
							char curChar = rec.chars[rec.position];
							// Every consecutive line break character is consumed, so "\r\n" pairs
							// and blank lines never become the start of the next record.
							if (curChar == '\n' || curChar == '\r')
							{
								rec.position++;
								rec.recordStart = rec.position;
								moreEols = true;
							}
							else
							{
								moreEols = false;
							}
						}
					}
					while (!readEnded && moreEols);
				}
				// Begin parsing a new record and store the raw record

				recBuff.count = 0;
				rec.recordStart = rec.position;
				int col = 0;
				while (!readEnded && col < columns.Count)
				{
					if (rec.position == rec.length)
					{
						CheckBuff();
					}
					else
					{
						Column curCol = columns[col];
						// If we have all the data read in all the data
						// in and read from the buffer

						if (rec.length - rec.position >= curCol.Width - val.count)
						{
							string data = "";
							if (val.count == 0)
							{
								data = new string(rec.chars, rec.position, curCol.Width);
							}
							else
							{
								// Joins the carried-over part with the remainder taken from the
								// current buffer, so the value is exactly Width characters long.
								data = new string(val.chars, 0, val.count) + new string(rec.chars, rec.position, curCol.Width - val.count);
							}
							// Take care of the padding
							if (curCol.TrimPadding)
							{
								if (curCol.Alignment == TextAlignment.Left)
								{
									data = data.TrimEnd(curCol.PaddingChar);
								}
								else
								{
									data = data.TrimStart(curCol.PaddingChar);
								}
								// MinLength padding applies only when TrimPadding is set. For
								// example, if "   7" is trimmed to "7" and MinLength is 3, the
								// value becomes "  7" again with a right alignment.
								if (data.Length < curCol.MinLength)
								{
									if (curCol.Alignment == TextAlignment.Left)
									{
										data = data.PadRight(curCol.MinLength, curCol.PaddingChar);
									}
									else
									{
										data = data.PadLeft(curCol.MinLength, curCol.PaddingChar);
									}
								}
							}

							// Add the data

							if (col == values.Length)
							{
								// Grow the values array
								int newSize = values.Length*2;
								string[] newValues = new string[newSize];
								System.Array.Copy(values, 0, newValues, 0, values.Length);
								values = newValues;
							}
							values[col] = data;

							/* Update the record buffer */

							rec.position += (curCol.Width - val.count);

							// Reset temporary value buffer
							val.count = 0;
							col++;
							// If we have reached the last column, mark the end-of-record found flag true.
							if (col == columns.Count)
							{
								eorFound = true;
							}
						}
						// otherwise, add the partial value to the temporary buffer
						else
						{
							// update the temporarly value buffer
							if (val.chars.Length < (rec.length - rec.position) + val.count)
							{
								int ns=val.chars.Length+Math.Max(rec.length-rec.position, val.chars.Length);
								char[] newBuff = new char[ns];
								System.Array.Copy(val.chars, 0, newBuff, 0, val.count);
								val.chars = newBuff;
							}
							// Holds the partial value until CheckBuff refills rec, and then moves
							// rec.position to the end so that the next pass refills the buffer.
							System.Array.Copy(rec.chars, rec.position, val.chars, val.count, rec.length - rec.position);

							// Update the temporary buffer length
							val.count += rec.length - rec.position;

							// Update the current readAheadBuffer

							rec.position = rec.length;
						}
					}
				}
				if (eorFound)
				{
					currentRecord++;
				}
				else
				{
					// No complete record was found, so no partial raw text is kept from the
					// earlier buffers.
					recBuff.count = 0;
				}
			}
			// Set the record length to the number of defined columns.
			columnsCount = columns.Count;

			// Set the record
			if (settings.CaptureRawRecord)
			{
				// When a record spans more than one buffer fill, its earlier text is stored in
				// recBuff. It is joined here with the part that is in the current buffer.
				if (recBuff.count == 0)
				{
					rawRecord = new string(rec.chars, rec.recordStart, rec.position-rec.recordStart);
				}
				else
				{
					rawRecord = new string(recBuff.chars, 0, recBuff.count) + new string(rec.chars, rec.recordStart, rec.position-rec.recordStart);
				}
			}
			else
			{
				rawRecord = "";
			}
			return eorFound;
		}

		/// <summary>
		/// Updates the buffer with new data
		/// </summary>
        private void CheckBuff()
		{
			if (!readerInitialized)
			{
				if (readFileName != null)
				{
					reader = new System.IO.StreamReader(new System.IO.FileStream(readFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read,
						System.IO.FileShare.ReadWrite, 4096, false), enc, detectEncodingFromByteOrderMarks);
				}
				enc = null;
				// The file is opened lazily on the first read, so construction alone never holds a
				// file handle. Only the file-name constructors set readFileName.
				readerInitialized = true;
			}
			// Save any characters that should be appended to the start of the next buffer

			if (settings.CaptureRawRecord && rec.length > 0)
			{
				if (recBuff.chars.Length-recBuff.count < rec.length-rec.recordStart)
				{
					// Grows recBuff by at least twice its current length, or by the whole pending
					// segment if that is larger.
					int ns = recBuff.chars.Length+Math.Max(rec.length-rec.recordStart, recBuff.chars.Length*2);
					char[] newBuff = new char[ns];
					System.Array.Copy(recBuff.chars, 0, newBuff, 0, recBuff.count);
					recBuff.chars = newBuff;
				}
				System.Array.Copy(rec.chars, rec.recordStart, recBuff.chars, recBuff.count, rec.length - rec.recordStart);
				recBuff.count += (rec.length - rec.recordStart);
			}
			try
			{
				rec.length = reader.Read(rec.chars, 0, rec.chars.Length);
			}
			catch
			{
				// A read failure disposes the reader before the exception propagates, so later
				// calls fail through CheckDisposed.
				Close();
				throw;
			}
			if (rec.length == 0)
			{
				// A zero-length read is the only end-of-input signal. Every loop that calls
				// CheckBuff stops on readEnded.
				readEnded = true;
			}
			rec.position = 0;
			rec.recordStart = 0;
		}
		/// <summary>
		/// Skips the next record set
		/// </summary>
		/// <returns>True if a record is skipped, false if the end of the reader
		/// has been reached.</returns>
		public bool SkipRecord()
		{
			CheckDisposed();
			bool recordSkipped = false;
			if (!readEnded)
			{
				recordSkipped = ReadRecord();
				if (recordSkipped)
				{
					// ReadRecord counted the record, so the count is undone here and skipped
					// records do not advance currentRecord.
					currentRecord--;
				}
			}
			ClearTempData();
			return recordSkipped;
		}
		/// <summary>
		/// Skips to the next line in the file
		/// </summary>
		/// <returns>True if the skip was successful</returns>
		public bool SkipLine()
		{
			CheckDisposed();
			bool skipped = false;
			if (!readEnded)
			{
				bool done = false;
				// Parse off any remaining EOLs
				if (rec.length > 0)
				{
					// The value starts as '\r' so that the do-while runs at least once, even if
					// the first iteration only refills the buffer.
					char curChar = '\r';
					do
					{
						if (rec.position == rec.length)
						{
							CheckBuff();
						}
						else
						{
							curChar = rec.chars[rec.position];
							if (curChar == '\n' || curChar == '\r')
							{
								rec.position++;
								rec.recordStart = rec.position;
							}
						}
					}
					while (!readEnded && (curChar == '\n' || curChar == '\r'));
				}
				do
				{
					if (rec.position == rec.length)
					{
						CheckBuff();
					}
					else
					{
						skipped = true;
						char curChar = rec.chars[rec.position];
						// The end-of-line character is left unconsumed, so the next ReadRecord or
						// SkipLine strips it as a leading end of line.
						if (curChar == '\r' || curChar == '\n')
						{
							done = true;
						}
						if (!done)
						{
							rec.position++;
						}
						rec.recordStart = rec.position;
					}
				}
				while (!readEnded && !done);
			}
			ClearTempData();
			rawRecord ="";
			return skipped;
		}

		#region DISPOSING

		/// <summary>
		/// Frees all the resources held by the Reader and releases the used memory.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					enc = null;
					columns = null;
					rec.chars = null;
					val.chars = null;
					recBuff.chars = null;
				}
				// The reader is disposed only once it exists, and not from the finalizer, which
				// leaves the caller's reader alone. A file-backed reader that was never read from
				// never opened its file.
				if (disposing && readerInitialized)
				{
					reader.Dispose();
				}
				reader = null;
				disposed = true;
			}
		}
		~FixedWidthReader()
		{
			Dispose(false);
		}
		#endregion DISPOSING
	}
}

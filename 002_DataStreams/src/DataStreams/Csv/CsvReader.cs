using System;
using System.IO;
using System.Text;
using DataStreams.Common;

namespace DataStreams.Csv
{
	/// <summary>
	/// Reads delimited text records, field by field.
	/// </summary>
	public sealed class CsvReader : ReaderBase
	{
		private struct StaticSettings
		{
			public const int					BufferSize = 4096;
			/// <summary>
			/// With the safety switch on, a record may hold no more columns than this.
			/// </summary>
			public const int					MaxColumnCount = 100000;
		}

		private TextReader				inputStream;
		private char[]					buffer = new char[StaticSettings.BufferSize];
		private int						bufferPosition;
		private int						bufferLength;
		private bool					readEnded;
		private bool[]					qualified = new bool[10];
		private string[]				headers = new string[0];
		private UserSettings			settings = new UserSettings();
		private StringBuilder			field = new StringBuilder();

// INITIALIZATION

		public CsvReader(string fileName, char delimiter, Encoding encoding)
			: this(OpenFile(fileName, encoding), delimiter)
		{
		}

		public CsvReader(string fileName, char delimiter)
			: this(fileName, delimiter, Encoding.Default)
		{
		}

		public CsvReader(string fileName)
			: this(fileName, ',')
		{
		}

		public CsvReader(TextReader inputStream, char delimiter)
		{
			if (inputStream == null)
				throw new ArgumentNullException("inputStream", "Input stream can not be null.");
			this.inputStream = inputStream;
			settings.Delimiter = delimiter;
		}

		public CsvReader(TextReader inputStream)
			: this(inputStream, ',')
		{
		}

		public CsvReader(Stream inputStream, char delimiter, Encoding encoding)
			: this(new StreamReader(inputStream, encoding, false), delimiter)
		{
		}

		public CsvReader(Stream inputStream, Encoding encoding)
			: this(inputStream, ',', encoding)
		{
		}

		private static TextReader OpenFile(string fileName, Encoding encoding)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName", "File name can not be null.");
			if (encoding == null)
				throw new ArgumentNullException("encoding", "Encoding can not be null.");
			if (!File.Exists(fileName))
				throw new FileNotFoundException("File " + fileName + " does not exist.");
			return new StreamReader(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), encoding, true);
		}

// SETTINGS

		/// <summary>
		/// Options of the parsing; they apply from the next record read.
		/// </summary>
		public sealed class UserSettings
		{
			public char					Delimiter = ',';
			public char					TextQualifier = '"';
			public bool					UseTextQualifier = true;
			public char					Comment = '#';
			public bool					UseComments;
			public EscapeMode			EscapeMode = EscapeMode.Doubled;
			/// <summary>
			/// Trims spaces and tabs around each field; a qualified field keeps those inside its
			/// qualifiers.
			/// </summary>
			public bool					TrimWhitespace = true;
			public bool					SkipEmptyRecords = true;
			/// <summary>
			/// Stops a record at MaxColumnCount columns, which a wrong delimiter or a stray
			/// qualifier would otherwise let grow without end.
			/// </summary>
			public bool					SafetySwitch = true;
			internal char				recordDelimiter;
			internal bool				recordDelimiterSet;

			internal UserSettings()
			{
			}

			/// <summary>
			/// Gets or sets the character that ends a record; until it is set, a record ends at
			/// "\r\n", "\r" or "\n".
			/// </summary>
			public char RecordDelimiter
			{
				get
				{
					return recordDelimiter;
				}
				set
				{
					recordDelimiter = value;
					recordDelimiterSet = true;
				}
			}
		}

		public UserSettings Settings
		{
			get
			{
				return settings;
			}
		}

// HEADERS

		/// <summary>
		/// Reads the next record as the header names; it does not count as a record.
		/// </summary>
		public bool ReadHeaders()
		{
			bool read = ReadRecord();
			if (read)
			{
				headers = Values;
				currentRecord--;
			}
			return read;
		}

		public int HeaderCount
		{
			get
			{
				return headers.Length;
			}
		}

		public string GetHeader(int columnIndex)
		{
			CheckDisposed();
			if (columnIndex > -1 && columnIndex < headers.Length)
				return headers[columnIndex];
			else
				return "";
		}

		/// <summary>
		/// Gets whether the specified field of the current record was enclosed in the text qualifier.
		/// </summary>
		public bool IsQualified(int columnIndex)
		{
			CheckDisposed();
			return columnIndex > -1 && columnIndex < columnsCount && qualified[columnIndex];
		}

// DATA OPERATIONS

		public override bool ReadRecord()
		{
			CheckDisposed();
			while (Peek() != -1)
			{
				int c = Peek();
				if (settings.UseComments && c == settings.Comment)
				{
					while (Peek() != -1 && !IsRecordEnd(Peek()))
						Next();
					SkipRecordEnd();
					continue;
				}
				if (IsRecordEnd(c))
				{
					SkipRecordEnd();
					if (settings.SkipEmptyRecords)
						continue;
					columnsCount = 0;
					currentRecord++;
					return true;
				}
				columnsCount = 0;
				bool more = true;
				while (more)
				{
					if (settings.SafetySwitch && columnsCount == StaticSettings.MaxColumnCount)
						throw new IOException("Record " + (currentRecord + 1) + " holds more than " + StaticSettings.MaxColumnCount + " columns; turn the safety switch off to read it.");
					bool isQualified = ReadField();
					if (columnsCount == values.Length)
					{
						Array.Resize(ref values, values.Length * 2);
						Array.Resize(ref qualified, values.Length);
					}
					values[columnsCount] = field.ToString();
					qualified[columnsCount] = isQualified;
					columnsCount++;
					c = Peek();
					more = c == settings.Delimiter;
					if (more)
						Next();
					else
						SkipRecordEnd();
				}
				currentRecord++;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads one field into the field buffer, up to the next delimiter or record end, and
		/// tells whether it was qualified.
		/// </summary>
		private bool ReadField()
		{
			field.Length = 0;
			if (settings.TrimWhitespace)
			{
				while (IsWhitespace(Peek()))
					Next();
			}
			bool isQualified = settings.UseTextQualifier && Peek() == settings.TextQualifier;
			if (isQualified)
			{
				Next();
				int c;
				while ((c = Next()) != -1)
				{
					if (settings.EscapeMode == EscapeMode.Backslash && c == '\\')
					{
						c = Next();
						if (c == -1)
							break;
					}
					else if (c == settings.TextQualifier)
					{
						if (settings.EscapeMode != EscapeMode.Doubled || Peek() != settings.TextQualifier)
							break;
						Next();
					}
					field.Append((char)c);
				}
			}
			int qualifiedLength = field.Length;
			while (Peek() != -1 && Peek() != settings.Delimiter && !IsRecordEnd(Peek()))
				field.Append((char)Next());
			if (settings.TrimWhitespace)
			{
				int end = field.Length;
				while (end > qualifiedLength && IsWhitespace(field[end - 1]))
					end--;
				field.Length = end;
			}
			return isQualified;
		}

		private bool IsWhitespace(int c)
		{
			return (c == ' ' || c == '\t') && c != settings.Delimiter;
		}

		private bool IsRecordEnd(int c)
		{
			if (settings.recordDelimiterSet)
				return c == settings.recordDelimiter;
			return c == '\r' || c == '\n';
		}

		/// <summary>
		/// Consumes the record end at the read position, "\r\n" as one.
		/// </summary>
		private void SkipRecordEnd()
		{
			int c = Peek();
			if (c != -1 && IsRecordEnd(c))
			{
				Next();
				if (!settings.recordDelimiterSet && c == '\r' && Peek() == '\n')
					Next();
			}
		}

		private int Peek()
		{
			if (bufferPosition == bufferLength)
			{
				if (readEnded)
					return -1;
				bufferLength = inputStream.Read(buffer, 0, buffer.Length);
				bufferPosition = 0;
				if (bufferLength == 0)
				{
					readEnded = true;
					return -1;
				}
			}
			return buffer[bufferPosition];
		}

		private int Next()
		{
			int c = Peek();
			if (c != -1)
				bufferPosition++;
			return c;
		}

// MEMORY MANAGEMENT

		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					inputStream.Dispose();
					buffer = null;
					headers = null;
				}
				inputStream = null;
				disposed = true;
			}
		}
	}
}

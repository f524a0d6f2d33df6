using System;
using System.Data;
using System.IO;
using System.Text;
using DataStreams.Common;
using DataStreams.Csv;

namespace DataStreams.Csv
{
	/// <summary>
	/// Represents a for for CsvReader designed for easy reading of data into objects such as a <see cref="System.Data.DataTable"/>.
	/// </summary>
	public sealed class CsvDataReader : DataReaderBase
	{
		/// <summary>
		/// Wraps the CsvReader handed to the base; apart from HasHeaders, every setting reads and
		/// writes that reader's settings directly.
		/// </summary>
		private UserSettings			settings;

// INITIALIZATION
	#region Text File Control

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="fileName">The file containing comma separated value data.</param>
		/// <param name="delimiter">The character used as the delimiter between fields.</param>
		/// <param name="encoding">The text encoding method used by the data in the file being read.</param>
		public CsvDataReader(string fileName, char delimiter, Encoding encoding)
			: base(new CsvReader(fileName, delimiter, encoding), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="fileName">The file containing comma separated value data.</param>
		/// <param name="delimiter">The character used as the delimiter between fields.</param>
		/// <remarks>The default file encoding is Encoding.Default.</remarks>
		public CsvDataReader(string fileName, char delimiter)
			: base(new CsvReader(fileName, delimiter), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="fileName">The file containing comma separated value data.</param>
		/// <remarks>Comma is used by default as the delimiter.  The default file encoding is Encoding.Default.</remarks>
		public CsvDataReader(string fileName)
			: base(new CsvReader(fileName), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}
	#endregion

	#region Stream Control

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="inputStream">The stream containing comma separated value data.</param>
		/// <param name="delimiter">The character used as the delimiter between fields.</param>
		/// <remarks>The default file encoding is Encoding.Default.</remarks>
		public CsvDataReader(TextReader inputStream, char delimiter)
			: base(new CsvReader(inputStream, delimiter), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="inputStream">The file containing comma separated value data.</param>
		/// <remarks>Comma is used by default as the delimiter.  The default file encoding is Encoding.Default.</remarks>
		public CsvDataReader(TextReader inputStream)
			: base(new CsvReader(inputStream), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="inputStream">The stream containing comma separated value data.</param>
		/// <param name="delimiter">The character used as the delimiter between fields.</param>
		/// <param name="encoding">The text encoding method used by the data in the file being read.</param>
		public CsvDataReader(Stream inputStream, char delimiter, Encoding encoding)
			: base(new CsvReader(inputStream, delimiter, encoding), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CsvDataReader"/>.
		/// </summary>
		/// <param name="inputStream">The stream containing comma separated value data.</param>
		/// <param name="encoding">The text encoding method used by the data in the file being read.</param>
		/// <remarks>Comma is the default delimiter.</remarks>
		public CsvDataReader(Stream inputStream, Encoding encoding)
			: base(new CsvReader(inputStream, encoding), new ColumnCollection())
		{
			// Initialize Other
			settings = new UserSettings(reader as CsvReader);
		}
	#endregion

// SETTINGS
		/// <summary>
		/// Represents a column in a <see cref="CsvDataReader"/>'s column collection.
		/// </summary>
		public sealed class Column : DataReaderColumn
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="Column"/> class with the specified data type.
			/// </summary>
			/// <param name="dataType">One of the DataStreams.TextDataTypes.x properties which represents the data type.</param>
			/// <exception cref="ArgumentException"><c>dataType</c> is null or empty -or- <c>dataType</c> is not a valid data type.</exception>
			/// <remarks>When the specified data type is not one of the standard x variables in DataStreams.TextDataTypes, you are responsible for compatibility within the reader when reading data.</remarks>
			public Column(string dataType)
				: base(dataType)
			{
			}
		}

		/// <summary>
		/// Represents a collection of <see cref="CsvDataReader.Column"/> objects.
		/// </summary>
		public sealed class ColumnCollection : DataReaderColumnCollection
		{
			/// <summary>
			/// Adds a column definition with the specified data type to the end of the collection.
			/// </summary>
			/// <param name="dataType">One of the DataStreams.TextDataTypes.x properties which represents the data type of the data in the column.</param>
			public void Add(string dataType)
			{
				// Wraps the data type in this reader's Column type so the typed indexers can
				// return it.
				Add(new Column(dataType));
			}

			/// <summary>
			/// Adds a column definition with the specified data type to the end of the collection.
			/// </summary>
			/// <param name="dataType">One of the DataStreams.TextDataTypes.x properties which represents the data type of the data in the column.</param>
			/// <param name="columnName">The name of the column in the csv file.</param>
			public void Add(string dataType, string columnName)
			{
				Add(new Column(dataType), columnName);
			}

			/// <summary>
			/// Gets or sets a column at the specified index.
			/// </summary>
			public new Column this[int columnIndex]
			{
				get
				{
					// Yields null rather than throwing if the stored entry is not a
					// CsvDataReader.Column.
					return base[columnIndex] as Column;
				}
				set
				{
					base[columnIndex] = value;
				}
			}

			/// <summary>
			/// Gets or sets a column with the specified name.
			/// </summary>
			public new Column this[string columnName]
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
		/// Gets the user settings class associated with this instance.
		/// </summary>
		public UserSettings Settings
		{
			get
			{
				return settings;
			}
		}

		/// <summary>
		/// Gets or sets the column collection associated with this data reader.
		/// </summary>
		public new ColumnCollection Columns
		{
			get
			{
				this.CheckDisposed();
				return base.columns as ColumnCollection;
			}
			set
			{
				base.columns = value;
			}
		}

		public class UserSettings
		{
			/// <summary>
			/// HasHeaders lives here, not on the CsvReader; it has effect only when Initialize
			/// reads it, so it must be set before then.
			/// </summary>
			private bool hasHeaders;
			private CsvReader			csvReader;

			internal UserSettings(CsvReader csvReader)
			{
				this.csvReader = csvReader;
			}

			/// <summary>
			/// Gets or sets whether the data uses a header row for naming fields.
			/// </summary>
			public bool HasHeaders
			{
				get
				{
					return hasHeaders;
				}
				set
				{
					hasHeaders = value;
				}
			}

			/// <summary>
			/// Gets or sets whether to trim whitespace before any record processing takes place.
			/// </summary>
			public bool TrimWhitespace
			{
				get
				{
					return csvReader.Settings.TrimWhitespace;
				}
				set
				{
					csvReader.Settings.TrimWhitespace = value;
				}
			}

			/// <summary>
			/// Gets or sets the character used as the delimiter between fields.
			/// </summary>
			public char Delimiter
			{
				get
				{
					return csvReader.Settings.Delimiter;
				}
				set
				{
					csvReader.Settings.Delimiter = value;
				}
			}

			/// <summary>
			/// Gets or sets the character used as the delimiter between records.
			/// </summary>
			/// <remarks>For normal processing, this should always be Environment.NewLine.</remarks>
			public char RecordDelimiter
			{
				get
				{
					return csvReader.Settings.RecordDelimiter;
				}
				set
				{
					csvReader.Settings.RecordDelimiter = value;
				}
			}

			/// <summary>
			/// Gets or sets the character used to qualify a block of text as being text data.
			/// </summary>
			public char TextQualifier
			{
				get
				{
					return csvReader.Settings.TextQualifier;
				}
				set
				{
					csvReader.Settings.TextQualifier = value;
				}
			}

			/// <summary>
			/// Gets or sets whether the record pumps should use the text qualifier when parsing text.
			/// </summary>
			public bool UseTextQualifier
			{
				get
				{
					return csvReader.Settings.UseTextQualifier;
				}
				set
				{
					csvReader.Settings.UseTextQualifier = value;
				}
			}

			/// <summary>
			/// Gets or sets the character used to comment.
			/// </summary>
			public char Comment
			{
				get
				{
					return csvReader.Settings.Comment;
				}
				set
				{
					csvReader.Settings.Comment = value;
				}
			}

			/// <summary>
			/// Gets or sets whether to use comments or not.
			/// </summary>
			public bool UseComments
			{
				get
				{
					return csvReader.Settings.UseComments;
				}
				set
				{
					csvReader.Settings.UseComments = value;
				}
			}

			/// <summary>
			/// Gets or sets an enum indicating the text qualifier escape mode.
			/// </summary>
			public EscapeMode EscapeMode
			{
				get
				{
					return csvReader.Settings.EscapeMode;
				}
				set
				{
					csvReader.Settings.EscapeMode = value;
				}
			}

			/// <summary>
			/// Gets or sets whether empty records are skipped when reading a csv file.
			/// </summary>
			public bool SkipEmptyRecords
			{
				get
				{
					return csvReader.Settings.SkipEmptyRecords;
				}
				set
				{
					csvReader.Settings.SkipEmptyRecords = value;
				}
			}

			/// <summary>
			/// Gets or sets whether the safety switch is on.
			/// </summary>
			/// <remarks>This prevents reading past the maximum columns allowed.</remarks>
			public bool SafetySwitch
			{
				get
				{
					return csvReader.Settings.SafetySwitch;
				}
				set
				{
					csvReader.Settings.SafetySwitch = value;
				}
			}
		}

// READER SUPPORT

		/// <summary>
		/// Performs initialization routines for the reader.
		/// </summary>
		/// <param name="names"></param>
		protected override void Initialize(string[] names)
		{
			// With headers on, ReadHeaders takes the first record as header names; if it returns
			// false, the names are left as given.
			if (settings.HasHeaders)
			{
				bool hadHeaders = (reader as CsvReader).ReadHeaders();
				if (hadHeaders)
				{
					// Only slots the caller left null are filled, up to the shorter of names and
					// HeaderCount; explicit names win.
					for (int i = 0; (i < names.Length && i < (reader as CsvReader).HeaderCount); i++)
					{
						// headers are by definition strings, so to be nice we will not reference the array
						string columnName = names[i];
						if (columnName == null)
						{
							string name = (reader as CsvReader).GetHeader(i);
							// An empty header leaves the slot null rather than naming the column
							// with an empty string.
							if (name.Length > 0)
								names[i] = name;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines whether a specified column value is nullable.
		/// </summary>
		/// <param name="i"></param>
		/// <param name="columnValue"></param>
		/// <returns><c>true</c> or <c>false</c> indicating the nullability of the value.</returns>
		/// <remarks>Inheriting readers may override this method to provide their own functionality.</remarks>
		protected override bool IsDBNull(int i, string columnValue)
		{
			// This routine is here since a CSV file is by definition all strings, there is no
			// way to determine if a value is db null or not without performing a comparison.
			// If we did not perform this comparison, all values would be coerced to string.EmptyString
			System.Data.DbType dbType = columns[i].dbType;
			// null is always DBNull. An empty value is DBNull for any non-string column, and for a
			// string column only when the field was not wrapped in the text qualifier. So a field
			// written as two qualifier characters reads as an empty string, while an empty
			// unqualified field reads as DBNull.
			return columnValue == null || (columnValue.Length == 0 && (dbType != System.Data.DbType.String || (dbType == System.Data.DbType.String && !(reader as CsvReader).IsQualified(i))));
		}

// MISC METHODS
		public static CsvDataReader Parse(string data)
		{
			// Data Validation
			if (data == null)
				throw new ArgumentNullException("data", "Data can not be null.");

			// return
			return new CsvDataReader(new StringReader(data));
		}
	}
}

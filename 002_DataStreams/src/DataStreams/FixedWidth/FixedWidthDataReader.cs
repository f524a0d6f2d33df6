using System;
using System.Data;
using DataStreams.Common;

namespace DataStreams.FixedWidth
{
	/// <summary>
	/// Class used to access the fields of a fixed-width
	/// file through an <see cref="System.Data.IDataReader"/> interface.
	/// </summary>
	public sealed class FixedWidthDataReader : DataReaderBase
	{

		/// <summary>
		/// A collection of <see cref="FixedWidthDataReader.Column"/> objects.
		/// </summary>
		public sealed class ColumnCollection : DataReaderColumnCollection
		{
			/// <summary>
			/// Add a new column to the collection
			/// </summary>
			/// <param name="dataType"></param>
			/// <param name="width"></param>
			public void Add (string dataType,int width)
			{
				// The new column keeps default alignment, padding and trimming; set them through
				// the indexer afterwards if needed.
				this.Add (new FixedWidthDataReader.Column (dataType,width));
			}

			/// <summary>
			/// Add a new named column to the collection
			/// </summary>
			/// <param name="dataType"></param>
			/// <param name="width"></param>
			/// <param name="columnName"></param>
			public void Add (string dataType,int width,String columnName)
			{
				this.Add (new FixedWidthDataReader.Column (dataType,width),columnName);
			}

			/// <summary>
			/// Get the <see cref="FixedWidthDataReader.Column"/> specified by index.
			/// </summary>
			/// <param name="columnIndex">Zero-based column index</param>
			/// <returns></returns>
			public new FixedWidthDataReader.Column this [int columnIndex]
			{
				get { return base[columnIndex] as FixedWidthDataReader.Column; }
				set { base[columnIndex] = value; }
			}
				

			/// <summary>
			/// Get the <see cref="FixedWidthDataReader.Column"/> specified by name.
			/// </summary>
			/// <param name="columnName"></param>
			/// <returns></returns>
			public new FixedWidthDataReader.Column this [string columnName]
			{
				get { return base[columnName] as FixedWidthDataReader.Column; }
				set { base[columnName] = value; }
			}

		}

		/// <summary>
		/// Class used to describe a specific fixed-with column.
		/// </summary>
		public sealed class Column : DataReaderColumn
		{
			/// <summary>
			/// Left at the enum's zero value until Alignment is set.
			/// </summary>
			internal TextAlignment alignmentValue;
			internal int columnWidth;
			/// <summary>
			/// Zero unless set, which places no minimum on the value.
			/// </summary>
			internal int minLength;
			/// <summary>
			/// Defaults to a space so columns padded with blanks need no extra setup.
			/// </summary>
			internal char paddingChar = ' ';
			/// <summary>
			/// Trimming is on unless turned off, so padding is stripped from values by default.
			/// </summary>
			internal bool trimPadding = true;
			

			/// <summary>
			/// Construct a new <see cref="FixedWidthDataReader.Column"/> using the specified
			/// data type and width.
			/// </summary>
			/// <param name="dataType">Data type to use for this column</param>
			/// <param name="width">Width of the column (required)</param>
			public Column (string dataType,int width) : base (dataType)
			{
				// The width is stored as given; no range check is made here.
				this.columnWidth = width;
			}

			/// <summary>
			/// Gets or sets the alignment of the text in this field.
			/// </summary>
			public TextAlignment Alignment 
			{ 
				get { return this.alignmentValue; } 
				set { this.alignmentValue = value; } 
			}

			/// <summary>
			/// Gets or sets the character used for padding in the file.
			/// </summary>
			public char PaddingChar
			{
				get {return paddingChar;}
				set {paddingChar = value;}
			}

			/// <summary>
			/// Sets or gets trim value indicating whether to trim padding from end of field value.
			/// </summary>
			public bool TrimPadding
			{
				get {return trimPadding;}
				set {trimPadding = value;}
			}

			/// <summary>
			/// Gets or sets value indicating minimum length a value must be.
			/// </summary>
			public int MinLength
			{
				get {return minLength;}
				set {minLength = value;}
			}
		}
		/// <summary>
		/// Construct a <see cref="FixedWidthDataReader"/> from the 
		/// specified file name.
		/// </summary>
		/// <param name="fileName"></param>
		public FixedWidthDataReader (String fileName) : base (new FixedWidthReader (fileName),new FixedWidthDataReader.ColumnCollection ()) {}

		/// <summary>
		/// Construct a <see cref="FixedWidthDataReader"/> from the specified <see cref="System.IO.TextReader"/>.
		/// </summary>
		/// <param name="inputStream"></param>
		public FixedWidthDataReader (System.IO.TextReader inputStream) : base (new FixedWidthReader (inputStream),new FixedWidthDataReader.ColumnCollection ()) {}

		/// <summary>
		/// Construct a <see cref="FixedWidthDataReader"/> from the specified Stream, 
		/// and <see cref="System.Text.Encoding"/> object.
		/// </summary>
		/// <param name="inputStream"></param>
		/// <param name="encoding"></param>
		public FixedWidthDataReader (System.IO.Stream inputStream,System.Text.Encoding encoding) : base (new FixedWidthReader (inputStream,encoding),new FixedWidthDataReader.ColumnCollection ()) {}

		/// <summary>
		/// Gets or sets a <see cref="FixedWidthDataReader.ColumnCollection"/>
		/// containing <see cref="FixedWidthDataReader.Column"/> objects.
		/// </summary>
		public new FixedWidthDataReader.ColumnCollection Columns
		{
			get { this.CheckDisposed (); return this.columns as FixedWidthDataReader.ColumnCollection; }
			set { this.columns = value; }
		}

		
		/// <summary>
		/// Parse the specified Fixed-width data string into a <see cref="FixedWidthDataReader"/> object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static FixedWidthDataReader Parse (string data)
		{
			// Rejects null up front so the caller gets an ArgumentNullException naming "data"; an
			// empty string is accepted and yields a reader over no records.
			if (data == null)
				throw new ArgumentNullException ("data","Data can not be null.");

			return new FixedWidthDataReader (new System.IO.StringReader (data));
		}

		/// <summary>
		/// Override to initialize the internal <see cref="DataReaderBase.ColumnCollection"/>.
		/// </summary>
		/// <param name="names"></param>
		protected override void Initialize (string[] names)
		{
			FixedWidthDataReader.ColumnCollection columns = this.Columns;
			// Every constructor passes a FixedWidthReader to the base, so this cast yields the
			// reader those constructors built.
			FixedWidthReader fixedWidthReader = this.reader as FixedWidthReader;
			
			for (int i=0;i<columns.Count;i++)
			{
				FixedWidthDataReader.Column col = columns[i];
				
				// Each column's settings are copied into a new reader column here, so the reader
				// uses the values they hold when Initialize runs.
				FixedWidthReader.Column readerColumn = new FixedWidthReader.Column (col.columnWidth);
				readerColumn.alignment = col.alignmentValue;
				readerColumn.minLength = col.minLength;
				readerColumn.paddingChar = col.PaddingChar;
				readerColumn.trimPadding = col.trimPadding;
				
				// Columns are added in collection order, so index i here is field i of each
				// record, and widths are consumed left to right.
				fixedWidthReader.Columns.Add (readerColumn);
				
			}
		}


		/// <summary>
		/// Implementation for <see cref="DataReaderBase.IsDBNull(int,string)"/>.  Treats
		/// null or empty values as DBNull.
		/// </summary>
		/// <param name="i"></param>
		/// <param name="columnValue"></param>
		/// <returns></returns>
		protected override bool IsDBNull (int i, string columnValue)
		{
			// A zero-length value is reported as DBNull just like null, so an empty field can
			// never be read back as an empty string.
			return columnValue == null || columnValue.Length == 0;
		}
	}
}

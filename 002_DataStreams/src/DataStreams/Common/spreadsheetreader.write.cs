using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace DataStreams.Common
{
	/// <summary>
	/// Represents a reader that provides fast access to a Spreadsheet file.
	/// </summary>
	public abstract partial class SpreadsheetReader : ReaderBase
	{
		protected struct StaticSettings
		{
			public const int					MaxFileBufferSize = 4096;
		}

		private struct HeaderState
		{
			public string[]						HeaderNames;
			public int							HeaderTotal;
			public Hashtable					HeaderIndexes;

			/// <summary>
			/// Header lookup uses the default Hashtable comparer, so header names are matched with
			/// case.
			/// </summary>
			public static HeaderState Create()
			{
				HeaderState						returnValue;

				returnValue = new HeaderState();
				returnValue.HeaderNames = null;
				returnValue.HeaderTotal = 0;
				returnValue.HeaderIndexes = new Hashtable();
				return returnValue;
			}
		}

		internal WorkbookReaderBase		Workbook;
		private int						currentSheet;
		private int						recordsCount;
		private System.Data.DataTable	table;
		internal UserSettings			Preferences;
		private HeaderState				headerState;

// INITIALIZATION

		public SpreadsheetReader(string fileName)
			: this()
		{
			// Data Validation
			if (fileName == null)
				throw new ArgumentNullException("fileName", "File name can not be null.");
			if (File.Exists(fileName) == false)
				throw new FileNotFoundException("File " + fileName + " does not exist.");
		}

		internal SpreadsheetReader(Stream inputStream)
			: this()
		{
			// Data Validation
			if (inputStream == null)
				throw new ArgumentNullException("inputStream", "Input stream can not be null.");
		}

		private SpreadsheetReader()
		{
			// Assign Vars
			Preferences = new UserSettings();
			headerState = HeaderState.Create();

			// Add Event Handlers
			Preferences.AddHandler(Settings_SettingsChanged);
		}

// CONTROLLING

		/// <summary>
		/// Gets or sets the current record index.
		/// </summary>
		public new ulong CurrentRecord
		{
			get
			{
				return base.CurrentRecord;
			}
			set
			{
				// Narrowed to int without a range check, so very large values wrap.
				int newRecord = (int)value;
				int recordCount = this.recordsCount;

				// The position is stored first and ReadRecord then advances it: setting 2 loads
				// data record 2 (sheet row 3 with headers) and leaves CurrentRecord at 3. Outside
				// 0..RecordCount-1 only the position changes and the previous values stay.
				currentRecord = (ulong)newRecord;
				if (newRecord > -1)
				{
					if (newRecord < recordCount)
						ReadRecord();
				}
			}
		}

// SETTINGS

		/// <summary>
		/// Gets reference to the user settings object.
		/// </summary>
		public UserSettings Settings
		{
			get
			{
				CheckDisposed();
				return Preferences;
			}
		}

		/// <summary>
		/// Gets the number of headers in the current sheet.
		/// </summary>
		public int HeaderCount
		{
			get
			{
				return headerState.HeaderTotal;
			}
		}

		/// <summary>
		/// Returns all of the headers in the specified sheet.
		/// </summary>
		/// <value>Returns a copy of the headers in the sheet. Modifications to this object will not result in any changes to the spreadsheet.</value>
		public string[] Headers
		{
			get
			{
				CheckDisposed();
				// no headers are available
				if (headerState.HeaderNames == null)
					return null;

				string[] returnValues = new string[headerState.HeaderTotal];
				System.Array.Copy(headerState.HeaderNames, returnValues, headerState.HeaderTotal);
				return returnValues;
			}
			set
			{
				CheckDisposed();
				// The caller's array is stored as is, not copied.
				headerState.HeaderNames = value;
				headerState.HeaderIndexes.Clear();
				if (value != null)
					headerState.HeaderTotal = value.Length;
				else
					headerState.HeaderTotal = 0;
				for (int i = 0; i < headerState.HeaderTotal; i++)
				{
					// A later duplicate overwrites the earlier index, and a null name throws
					// because Hashtable rejects null keys. Empty names are indexed here, unlike in
					// Reset.
					headerState.HeaderIndexes[value[i]] = i;
				}
			}
		}

		/// <summary>
		/// Resets the current sheet to start at the first record.
		/// </summary>
		public void Reset()
		{
			CheckDisposed();
			// Throws if currentSheet is outside Workbook.Sheets; counts come straight from the
			// array bounds.
			string[,] sheet = Workbook.Sheets[currentSheet];
			recordsCount = sheet.GetLength(0);
			columnsCount = sheet.GetLength(1);
			headerState.HeaderIndexes.Clear();
			headerState.HeaderTotal = 0;
			headerState.HeaderNames = null;
			// A header row is taken only from a non-empty sheet. With 5 sheet rows, HeaderCount
			// becomes the column count and RecordCount becomes 4.
			if (Preferences.UseHeaders && recordsCount > 0)
			{
				headerState.HeaderTotal = columnsCount;
				headerState.HeaderNames = new string[columnsCount];
				for (int i = 0; i < columnsCount; i++)
				{
					string value = sheet[0, i];
					headerState.HeaderNames[i] = value;
					// Cells are assumed non-null. Empty header text is not indexed, and a repeated
					// name maps to its last column.
					if (value.Length > 0)
						headerState.HeaderIndexes[value] = i;
				}
				// the header record is now the "0" record, reduce the record count by one to ignore this
				recordsCount--;
			}
			currentRecord = 0;
			// Drops the cached table so Table rebuilds from the current sheet.
			table = null;
		}

		/// <summary>
		/// Returns the value of the pecified header in the current record.
		/// </summary>
		public string this[string headerName]
		{
			get
			{
				CheckDisposed();
				// An unknown header gives an empty string, the same as an empty cell.
				if (headerState.HeaderIndexes.ContainsKey(headerName))
					return this[(int)headerState.HeaderIndexes[headerName]];
				else
					return "";
			}
		}

		/// <summary>
		/// Returns the value of the specified column and record.
		/// </summary>
		public string this[int record, int column]
		{
			get
			{
				CheckDisposed();
				string value;
				int recordCount = this.recordsCount;

				// record counts data rows only. With headers, both the index and the bound move by
				// one, so record 0 reads sheet row 1 and the valid range stays 0..RecordCount-1.
				// Anything out of range gives an empty string.
				if (Preferences.UseHeaders && record > -1)
				{
					// increment by 1 to account for the 0 based header thing.
					recordCount++;
					record++;
				}

				if (record > -1 && record < recordCount && column > -1 && column < columnsCount)
					value = Workbook.Sheets[currentSheet][record, column];
				else
					value = "";
				return value;
			}
		}

		/// <summary>
		/// Gets the number of sheets in the current workbook.
		/// </summary>
		public int SheetCount
		{
			get
			{
				CheckDisposed();
				return Workbook.SheetTotal;
			}
		}

		/// <summary>
		/// Gets or sets the current sheet in the workbook.
		/// </summary>
		public int CurrentSheet
		{
			get
			{
				return currentSheet;
			}
			set
			{
				CheckDisposed();
				currentSheet = value;
				this.Reset();
			}
		}

		/// <summary>
		/// Gets the number of columns in the current sheet.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return columnsCount;
			}
		}

		/// <summary>
		/// Gets the number of records in the current sheet.
		/// </summary>
		/// <remarks>This count does not include the header record.</remarks>
		public int RecordCount
		{
			get
			{
				return recordsCount;
			}
		}

		/// <summary>
		/// Gets the text of the column header in the current sheet.
		/// </summary>
		public string GetHeader(int columnIndex)
		{
			CheckDisposed();
			if (columnIndex > -1 && columnIndex < headerState.HeaderTotal)
				return headerState.HeaderNames[columnIndex];
			else
				return "";
		}

		/// <summary>
		/// Gets the index of the column header in the current sheet.
		/// </summary>
		public int GetIndex(string headerName)
		{
			CheckDisposed();
			if (headerState.HeaderIndexes.ContainsKey(headerName))
				return (int)headerState.HeaderIndexes[headerName];
			else
				return -1;
		}

		/// <summary>
		/// Gets the index of the sheet with the specified name.
		/// </summary>
		public int GetSheetIndex(string sheetName)
		{
			CheckDisposed();
			if (Workbook.SheetIndexes.ContainsKey(sheetName))
				return (int)Workbook.SheetIndexes[sheetName];
			else
				return -1;
		}

		/// <summary>
		/// Gets the name of the sheet with the specified index.
		/// </summary>
		public string GetSheetName(int sheetIndex)
		{
			CheckDisposed();
			if (sheetIndex > -1 && sheetIndex < Workbook.SheetTotal)
				return Workbook.SheetNames[sheetIndex];
			else
				return "";
		}

		/// <summary>
		/// Gets a copy of the sheet names that are in the workbook.
		/// </summary>
		/// <value>Returns a copy of the sheet names in the workbook. Modifications to this object will not result in any changes to the spreadsheet.</value>
		public string[] SheetNames
		{
			get
			{
				CheckDisposed();
				return Workbook.SheetNames.Clone() as string[];
			}
		}

		#region System.Data Support

		public System.Data.DataTable Table
		{
			get
			{
				CheckDisposed();
				if (table != null)
					return table;

				// Built once from the whole sheet, independent of the current record, and cached
				// until Reset.
				table = new System.Data.DataTable();
				table.BeginLoadData();
				string[,] sheet = Workbook.Sheets[currentSheet];
				int rows = sheet.GetLength(0);
				int cols = sheet.GetLength(1);
				int row = 0;
				if (Preferences.UseHeaders && rows > 0)
				{
					row = 1;
					// Header names are used only while all are unique. At the first repeat,
					// earlier columns are renamed and every column becomes ColumnN, 1-based:
					// headers A, B, A give Column1, Column2, Column3. Empty header text also
					// becomes ColumnN.
					bool makeUnique = true;
					for (int col = 0; col < cols; col++)
					{
						if (makeUnique)
						{
							string columnName = sheet[0, col];
							if (columnName.Length == 0)
								columnName = "Column" + (col + 1);
							if (table.Columns.Contains(columnName))
							{
								for (int checkCol = col - 1; checkCol >= 0; checkCol--)
								{
									table.Columns[checkCol].ColumnName = "Column" + (checkCol + 1);
								}
								makeUnique = false;
							}
							else
								table.Columns.Add(columnName);
						}
						if (makeUnique == false)
							table.Columns.Add("Column" + (col + 1));
					}
				}
				else
				{
					for (int col = 0; col < cols; col++)
					{
						table.Columns.Add("Column" + (col + 1));
					}
				}
				for (; row < rows; row++)
				{
					string[] columnValues = new string[cols];
					for (int col = 0; col < cols; col++)
					{
						columnValues[col] = sheet[row, col];
					}
					table.Rows.Add(columnValues);
				}
				table.EndLoadData();
				return table;
			}
		}
		#endregion

// DATA OPERATIONS
		public override bool ReadRecord()
		{
			CheckDisposed();
			// currentRecord counts records already read, so it also indexes the next one; the
			// header row, when used, shifts the sheet row by one.
			if ((int)currentRecord < recordsCount)
			{
				currentRecord++;
				// The buffer grows but never shrinks; after a narrower sheet, slots past
				// columnsCount keep older values.
				if (values.Length < columnsCount)
					values = new string[columnsCount];
				int row = (int)currentRecord - 1;
				if (Preferences.UseHeaders)
					row++;
				for (int i = 0; i < columnsCount; i++)
				{
					values[i] = Workbook.Sheets[currentSheet][row, i];
				}
				return true;
			}
			return false;
		}

// MEMORY MANAGEMENT

		protected override void Dispose(bool disposing)
		{
			if (disposed == false)
			{
				if (disposing)
				{
					// Dispose Managed Objects
					Workbook = null;
					table = null;
					Preferences = null;
					headerState.HeaderNames = null;
					headerState.HeaderIndexes = null;
				}
				// Free Unmanaged Objects
				disposed = true;
			}
		}

		public partial class UserSettings
		{
			internal bool				UseHeaders;

			internal void AddHandler(SettingsChangedEventHandler handler)
			{
				// Lock-free add: if another thread changed the delegate between the read and the
				// swap, the loop retries with the newer value, so no handler is lost.
				SettingsChangedEventHandler seen = settingsChanged;
				SettingsChangedEventHandler expected;
				do
				{
					expected = seen;
					SettingsChangedEventHandler updated = (SettingsChangedEventHandler)Delegate.Combine(expected, handler);
					seen = Interlocked.CompareExchange(ref settingsChanged, updated, expected);
				}
				while (seen != expected);
			}

			internal void RemoveHandler(SettingsChangedEventHandler handler)
			{
				SettingsChangedEventHandler seen = settingsChanged;
				SettingsChangedEventHandler expected;
				do
				{
					expected = seen;
					SettingsChangedEventHandler updated = (SettingsChangedEventHandler)Delegate.Remove(expected, handler);
					seen = Interlocked.CompareExchange(ref settingsChanged, updated, expected);
				}
				while (seen != expected);
			}

			internal bool				CaseSensitiveFlag = true;

			internal UserSettings()
			{
			}

			private void OnSettingChanged(SettingsChanged changed, object oldValue, object newValue)
			{
				if (settingsChanged != null && oldValue != newValue)
					settingsChanged(changed, oldValue, newValue);
			}

			/// <summary>
			/// Specifies whether header names are case sensitive when looking up headers by name.
			/// </summary>
			public bool CaseSensitive
			{
				get
				{
					return CaseSensitiveFlag;
				}
				set
				{
					// The event fires before the field changes, so a handler reading CaseSensitive
					// sees the old value.
					this.OnSettingChanged(SettingsChanged.CaseSensitive, CaseSensitiveFlag, value);
					CaseSensitiveFlag = value;
				}
			}

			/// <summary>
			/// Gets or sets whether the current sheet uses a header row for naming fields.
			/// </summary>
			public bool HasHeaders
			{
				get
				{
					return UseHeaders;
				}
				set
				{
					bool oldValue = UseHeaders;
					// Here the field changes first, so handlers reading HasHeaders see the new
					// value.
					UseHeaders = value;
					this.OnSettingChanged(SettingsChanged.HasHeaders, oldValue, value);
				}
			}
		}
	}
}

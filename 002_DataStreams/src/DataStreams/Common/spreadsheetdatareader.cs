using System;
using System.Data;
using DataStreams.Csv;
using DataStreams.Common;

namespace DataStreams.Common
{
	  /// <summary>
    /// Represents a for for SpreadsheetReader designed for easy reading of data into objects such as a <see cref="System.Data.DataTable"/>.
    /// </summary>
    public abstract class SpreadsheetDataReader : DataReaderBase
    {
        /// <summary>
        /// Wraps the same SpreadsheetReader passed to the base, so changes made through it apply to
        /// that reader directly.
        /// </summary>
        UserSettings					settings;
        
        /// <summary>
        /// Represents a column in a <see cref="DataStreams.Common.SpreadsheetDataReader"/>'s column collection.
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
        /// Represents a collection of <see cref="DataStreams.Common.SpreadsheetDataReader.Column"/> objects.
        /// </summary>
        public sealed class ColumnCollection : DataReaderColumnCollection
        {
            /// <summary>
            /// Adds a column definition with the specified data type to the end of the collection.
            /// </summary>
            /// <param name="dataType">One of the DataStreams.TextDataTypes.x properties which represents the data type of the data in the column.</param>
            public void Add(string dataType)
            {
                // Wraps the data type in this reader's Column type so the typed indexers below can
                // return it.
                Add(new Column(dataType));
            }

            /// <summary>
            /// Adds a column definition with the specified data type to the end of the collection.
            /// </summary>
            /// <param name="dataType">One of the DataStreams.TextDataTypes.x properties which represents the data type of the data in the column.</param>
            /// <param name="columnName">The name of the column in the sheet.</param>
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
                    // SpreadsheetDataReader.Column.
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
        /// Represents the settings of a <see cref="SpreadsheetDataReader"/>.
        /// </summary>
        public class UserSettings
        {
            /// <summary>
            /// No settings are copied; every property reads and writes the reader's own
            /// UserSettings.
            /// </summary>
            private SpreadsheetReader			reader;

            internal UserSettings(SpreadsheetReader reader)
            {
                this.reader = reader;
            }

            /// <summary>
            /// Gets or sets whether the current sheet uses a header row for naming fields.
            /// </summary>
            public bool HasHeaders
            {
                get
                {
                    return reader.Settings.HasHeaders;
                }
                set
                {
                    // Goes through the reader's Settings property, which checks disposal, and
                    // raises the reader's settings-changed notification.
                    reader.Settings.HasHeaders = value;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStreams.Common.SpreadsheetDataReader"/> class.
        /// </summary>
        /// <param name="reader">The spreadsheet reader that supplies the data.</param>
        public SpreadsheetDataReader(SpreadsheetReader reader)
            : base(reader, new ColumnCollection())
        {
            settings = new UserSettings(reader);
        }

        #region Public Properties

        /// <summary>
        /// Gets a reference to the user settings instance associated with this data reader.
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
                return columns as ColumnCollection;
            }
            set
            {
                columns = value;
            }
        }

        /// <summary>
        /// Gets the number of sheets in the workbook.
        /// </summary>
        public int SheetCount
        {
            get
            {
                this.CheckDisposed();
                // The constructor only accepts a SpreadsheetReader, so this cast is expected to
                // succeed.
                return (reader as SpreadsheetReader).SheetCount;
            }
        }

        /// <summary>
        /// Gets or sets the current sheet in the workbook.
        /// </summary>
        public int CurrentSheet
        {
            get
            {
                this.CheckDisposed();
                return (reader as SpreadsheetReader).CurrentSheet;
            }
            // Assigning a sheet makes the reader call Reset: the record position returns to 0,
            // counts and headers come from the new sheet, and a cached Table is dropped.
            set
            {
                this.CheckDisposed();
                (reader as SpreadsheetReader).CurrentSheet = value;
            }
        }

        /// <summary>
        /// Gets the index of the sheet with the specified name.
        /// </summary>
        public int GetSheetIndex(string sheetName)
        {
            this.CheckDisposed();
            // Returns -1 for an unknown name; the workbook matches sheet names without regard to
            // case.
            return (reader as SpreadsheetReader).GetSheetIndex(sheetName);
        }

        /// <summary>
        /// Gets the name of the sheet with the specified index.
        /// </summary>
        public string GetSheetName(int sheetIndex)
        {
            this.CheckDisposed();
            // Returns an empty string when the index is out of range.
            return (reader as SpreadsheetReader).GetSheetName(sheetIndex);
        }

       /// <summary>
        /// Gets a copy of the sheet names that are in the workbook.
        /// </summary>
        public string[] SheetNames
        {
            get
            {
                this.CheckDisposed();
                // The reader returns a clone, so edits to this array do not rename sheets.
                return (reader as SpreadsheetReader).SheetNames;
            }
        }
        #endregion

        #region Reader Support
        
        /// <summary>
        /// Performs initialization routines for the reader.
        /// </summary>
        /// <param name="names"></param>
        protected override void Initialize(string[] names)
        {
            // Fills in only the names the caller left null, taking them from the sheet's header
            // row; names already set are kept. The loop stops at the shorter of names and
            // HeaderCount, so extra columns keep their given names.
            if (settings.HasHeaders)
            {
                for (int i = 0; (i < names.Length && i < (reader as SpreadsheetReader).HeaderCount); i++)
                {
                    // headers are by definition strings, so to be nice we will not reference the array
                    string columnName = names[i];
                    if (columnName == null)
                    {
                        string name = (reader as SpreadsheetReader).GetHeader(i);
                        // Empty header cells leave the slot null rather than naming the column
                        // with an empty string.
                        if (name.Length > 0)
                            names[i] = name;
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
            // This routine is here since spreadsheet data is read as strings, there is no
            // way to determine if a value is db null or not without performing a comparison.
            // If we did not perform this comparison, all values would be coerced to string.EmptyString
            return columnValue == null || columnValue.Length == 0;
        }
        #endregion
    }
}

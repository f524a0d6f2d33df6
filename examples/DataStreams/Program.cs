/*
 * Reads sample files from a data folder beside the executable. It shows typed reading through
 * IDataReader, untyped reading of one named XLSX sheet, and a CSV-to-fixed-width conversion that
 * is read back to the console. The CSV and XLSX readers get their four column types from
 * AddColumns, and Print walks any IDataReader. No exceptions are caught, so a missing file ends
 * the program unhandled.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using DataStreams.Csv;
using DataStreams.FixedWidth;
using DataStreams.Xlsx;

namespace DataStreamsExample
{
    /// <summary>
    /// Reads the CSV, fixed-width and XLSX files in data/ through the DataStreams data readers,
    /// prints their rows, and writes the CSV's rows out as a fixed-width file.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Invariant culture makes the parsing of dates and decimals, and the ToString formats
            // used below, the same on every machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string data = Path.Combine(AppContext.BaseDirectory, "data");

            Console.WriteLine("people.csv (CsvDataReader, header row, comments):");
            using (CsvDataReader csv = new CsvDataReader(Path.Combine(data, "people.csv")))
            {
                // With headers on, the first row supplies the column names. The types added next
                // must follow the file's column order.
                csv.Settings.HasHeaders = true;
                csv.Settings.UseComments = true;
                AddColumns(csv.Columns);
                Print(csv);
            }

            Console.WriteLine("people.txt (FixedWidthDataReader):");
            using (FixedWidthDataReader fixedWidth = new FixedWidthDataReader(Path.Combine(data, "people.txt")))
            {
                // Widths 4, 12 and 7 cut each line by position into Id, Name and Balance, 23
                // characters in all.
                fixedWidth.Columns.Add("System.Int32", 4, "Id");
                fixedWidth.Columns.Add("System.String", 12, "Name");
                fixedWidth.Columns.Add("System.Decimal", 7, "Balance");
                // Id and Balance are right-aligned, so their padding sits on the left. Id is
                // padded with '0'.
                fixedWidth.Columns[0].Alignment = TextAlignment.Right;
                fixedWidth.Columns[0].PaddingChar = '0';
                fixedWidth.Columns[2].Alignment = TextAlignment.Right;
                Print(fixedWidth);
            }

            using (XlsxDataReader xlsx = new XlsxDataReader(Path.Combine(data, "people.xlsx")))
            {
                // The typed reader reads whichever sheet CurrentSheet points at when the file is
                // opened.
                Console.WriteLine("people.xlsx (XlsxDataReader), sheets: " + string.Join(", ", xlsx.SheetNames));
                xlsx.Settings.HasHeaders = true;
                AddColumns(xlsx.Columns);
                Console.WriteLine("sheet " + xlsx.GetSheetName(xlsx.CurrentSheet) + ":");
                Print(xlsx);
            }
            using (XlsxReader sheets = new XlsxReader(Path.Combine(data, "people.xlsx")))
            {
                // GetSheetIndex turns the name into the index that CurrentSheet takes. With no
                // column types, Values holds each row's raw cells, and ReadRecord returns false
                // after the last row.
                sheets.CurrentSheet = sheets.GetSheetIndex("Totals");
                Console.WriteLine("sheet Totals (XlsxReader, no header row):");
                while (sheets.ReadRecord())
                    Console.WriteLine("  " + string.Join(" | ", sheets.Values));
                Console.WriteLine();
            }

            string output = Path.Combine(Path.GetTempPath(), "datastreams-example.txt");
            using (CsvDataReader csv = new CsvDataReader(Path.Combine(data, "people.csv")))
            using (FixedWidthWriter writer = new FixedWidthWriter(output))
            {
                csv.Settings.HasHeaders = true;
                csv.Settings.UseComments = true;
                AddColumns(csv.Columns);
                // A yyyy-MM-dd date uses 10 of its 12 characters. A balance of 1234.5, printed as
                // 1234.50, uses 7 of its 8.
                writer.Columns.Add(4);
                writer.Columns.Add(24);
                writer.Columns.Add(12);
                writer.Columns.Add(8);
                writer.Columns[0].Alignment = TextAlignment.Right;
                writer.Columns[3].Alignment = TextAlignment.Right;
                writer.WriteRecord(new string[] { "Id", "Name", "Joined", "Balance" });
                while (csv.Read())
                {
                    // Column 3 may be empty, so IsDBNull is checked before GetDecimal.
                    writer.WriteRecord(new string[]
                    {
                        csv.GetInt32(0).ToString(), csv.GetString(1),
                        csv.GetDateTime(2).ToString("yyyy-MM-dd"), csv.IsDBNull(3) ? "-" : csv.GetDecimal(3).ToString("0.00")
                    });
                }
            }
            // The writer's using block has already closed the file, so the whole output can be
            // read back.
            Console.WriteLine("wrote " + output + ":");
            Console.Write(File.ReadAllText(output));
            return 0;
        }

        /// <summary>
        /// There are two overloads because the CSV reader and the spreadsheet reader have different
        /// collection types. Both lists must match the files' column order.
        /// </summary>
        private static void AddColumns(CsvDataReader.ColumnCollection columns)
        {
            columns.Add("System.Int32");
            columns.Add("System.String");
            columns.Add("System.DateTime");
            columns.Add("System.Decimal");
        }

        private static void AddColumns(DataStreams.Common.SpreadsheetDataReader.ColumnCollection columns)
        {
            columns.Add("System.Int32");
            columns.Add("System.String");
            columns.Add("System.DateTime");
            columns.Add("System.Decimal");
        }

        /// <summary>
        /// Prints the column names, then each row's values as their .NET types; DBNull shows as (null).
        /// </summary>
        private static void Print(IDataReader reader)
        {
            // Each header cell shows the column name and its .NET type, for example "Id (Int32)".
            string[] names = new string[reader.FieldCount];
            for (int i = 0; i < names.Length; i++)
                names[i] = reader.GetName(i) + " (" + reader.GetFieldType(i).Name + ")";
            Console.WriteLine("  " + string.Join(" | ", names));
            while (reader.Read())
            {
                string[] values = new string[reader.FieldCount];
                for (int i = 0; i < values.Length; i++)
                {
                    object value = reader.GetValue(i);
                    values[i] = value == DBNull.Value ? "(null)" : value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : value.ToString();
                }
                Console.WriteLine("  " + string.Join(" | ", values));
            }
            Console.WriteLine();
        }
    }
}

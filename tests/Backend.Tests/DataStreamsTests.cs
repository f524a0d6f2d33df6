/*
 * Exercises the CSV, fixed-width and XLSX readers and the fixed-width writer on small inputs built
 * in memory, so no test reads a file. Each test sets columns or settings on a freshly parsed
 * reader before its first Read or ReadRecord call. It then checks the values that the typed
 * getters, indexers and header lookups return. The fixed-width test feeds the writer's output
 * straight back into the reader. The XLSX test reads a workbook that MakeWorkbook zips into a
 * MemoryStream.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using DataStreams.Csv;
using DataStreams.FixedWidth;
using DataStreams.Xlsx;
using Xunit;

namespace Backend.Tests
{
    public class DataStreamsTests
    {
        [Fact]
        public void CsvDataReader_TakesHeaderNamesSkipsCommentsAndUnquotesFields()
        {
            // The input holds a header, a comment line, a record with a quoted comma and doubled
            // quotes, an empty line and a record with padded spaces; only the two data lines come
            // back as records.
            using (CsvDataReader csv = CsvDataReader.Parse("Id,Name,Note\r\n# not a record\r\n1,\"Smith, Anna\",\"said \"\"hi\"\"\"\r\n\r\n2,  Bob  ,x\r\n"))
            {
                // Settings and columns are set before the first Read, which consumes the header
                // line and skips the comment line.
                csv.Settings.HasHeaders = true;
                csv.Settings.UseComments = true;
                // Columns are added by CLR type name in field order; the third call's explicit
                // name replaces the header's Note, which is why GetName(2) returns Remark.
                csv.Columns.Add("System.Int32");
                csv.Columns.Add("System.String");
                csv.Columns.Add("System.String", "Remark");

                Assert.True(csv.Read());
                Assert.Equal(new[] { "Id", "Name", "Remark" }, new[] { csv.GetName(0), csv.GetName(1), csv.GetName(2) });
                // GetOrdinal matches the lower-case id against the header Id, so the lookup
                // ignores case.
                Assert.Equal(1, csv.GetInt32(csv.GetOrdinal("id")));
                Assert.Equal("Smith, Anna", csv.GetString(1));
                // The doubled quotes inside the quoted field collapse to single quotes, and the
                // indexer finds the column by its overriding name.
                Assert.Equal("said \"hi\"", csv["Remark"]);
                Assert.True(csv.Read());
                // The input field is "  Bob  "; the blank line before it gave no record, and the
                // surrounding spaces are trimmed.
                Assert.Equal("Bob", csv.GetString(1));
                Assert.False(csv.Read());
            }
        }

        [Fact]
        public void FixedWidthWriter_WritesBothAlignmentsThatTheDataReaderReadsBack()
        {
            StringWriter output = new StringWriter();
            using (FixedWidthWriter writer = new FixedWidthWriter(output))
            {
                // This column only sets a width, so it keeps the default left alignment with space
                // padding, as the expected "ab   " shows.
                writer.Columns.Add(5);
                writer.Columns.Add(new FixedWidthWriter.Column(6) { Alignment = TextAlignment.Right, PaddingChar = '0' });
                writer.WriteRecord(new[] { "ab", "420" });
                // "toolong" is cut to its first five characters, "toolo", while 7 is right-aligned
                // as 000007.
                writer.WriteRecord(new[] { "toolong", "7" });
                // The missing second value is written as six padding zeros.
                writer.WriteRecord(new[] { "c" });
            }
            // Line endings are normalised so the comparison holds whether each record ends in CRLF
            // or LF.
            Assert.Equal("ab   000420\ntoolo000007\nc    000000\n", output.ToString().Replace("\r\n", "\n"));

            using (FixedWidthDataReader reader = FixedWidthDataReader.Parse(output.ToString()))
            {
                // The reader needs the writer's widths, alignment and padding; with '0' as padding
                // on a right-aligned column, "000420" loses its leading zeros and parses as 420.
                reader.Columns.Add("System.String", 5);
                reader.Columns.Add("System.Int32", 6);
                reader.Columns[1].Alignment = TextAlignment.Right;
                reader.Columns[1].PaddingChar = '0';

                Assert.True(reader.Read());
                Assert.Equal("ab", reader.GetString(0));
                Assert.Equal(420, reader.GetInt32(1));
                Assert.True(reader.Read());
                Assert.Equal("toolo", reader.GetString(0));
                Assert.True(reader.Read());
                // "000000" is all padding, so nothing is left to parse and the Int32 field reads
                // as DBNull rather than zero.
                Assert.True(reader.IsDBNull(1));
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void FixedWidthDataReader_SkipsBlankLinesBetweenRecords()
        {
            // Records here are split by both CRLF and LF, with blank lines of either kind between
            // them and no line end after the last record.
            using (FixedWidthDataReader reader = FixedWidthDataReader.Parse("ab 1\r\n\r\ncd 2\n\nef 3"))
            {
                // Three characters wide, so "ab " holds the name plus one padding space, which
                // GetString strips.
                reader.Columns.Add("System.String", 3);
                reader.Columns.Add("System.Int32", 1);

                foreach (string name in new[] { "ab", "cd", "ef" })
                {
                    Assert.True(reader.Read());
                    Assert.Equal(name, reader.GetString(0));
                }
                Assert.False(reader.Read());
            }
        }

        [Fact]
        public void XlsxReader_ReadsSharedStringsDatesAndBothSheets()
        {
            using (XlsxReader xlsx = new XlsxReader(MakeWorkbook()))
            {
                // Totals comes first in workbook.xml, yet People is expected first, so the sheet
                // order doesn't follow the sheets element's order.
                Assert.Equal(new[] { "People", "Totals" }, xlsx.SheetNames);
                xlsx.Settings.HasHeaders = true;
                // Shared string 2 is stored as two runs, Jo and ined, and the header comes back as
                // their concatenation.
                Assert.Equal("Joined", xlsx.GetHeader(2));
                // With HasHeaders set, row 1 is the header and data rows 2 and 4 remain. The count
                // is still 3, because the missing row 3 counts as an empty record between them.
                Assert.Equal(3, xlsx.RecordCount);
                Assert.True(xlsx.ReadRecord());
                Assert.Equal(new[] { "1", "Smith, Anna", "2021-03-04" }, xlsx.Values);
                // Record index 2, column 0 is cell A4; record index 1 is the absent row 3, whose
                // cells read as empty strings.
                Assert.Equal("2", xlsx[2, 0]);
                Assert.Equal("", xlsx[1, 0]);
                // Header lookup is case-sensitive until CaseSensitive is turned off; after that,
                // NAME finds Name at index 1.
                Assert.Equal(-1, xlsx.GetIndex("NAME"));
                xlsx.Settings.CaseSensitive = false;
                Assert.Equal(1, xlsx.GetIndex("NAME"));

                // TOTALS finds the sheet named Totals with CaseSensitive already off. Turning
                // HasHeaders off makes that sheet's only row a record.
                xlsx.CurrentSheet = xlsx.GetSheetIndex("TOTALS");
                xlsx.Settings.HasHeaders = false;
                Assert.True(xlsx.ReadRecord());
                // These cells carry no r references, so their order gives their positions. The
                // formula cell yields its cached 9.25, and the boolean cell holding 1 reads as
                // TRUE.
                Assert.Equal(new[] { "Smith, Anna", "9.25", "TRUE" }, xlsx.Values);
                Assert.False(xlsx.ReadRecord());
            }
        }

        [Fact]
        public void DataReader_TypedGettersAndIsDBNullFollowTheColumnTypes()
        {
            // Six fields: a decimal, a date, a boolean, a quoted empty string, an unquoted empty
            // field and an empty field typed Int32.
            using (CsvDataReader csv = CsvDataReader.Parse("3.5,2024-02-29,true,\"\",,\r\n"))
            {
                csv.Columns.Add("System.Decimal");
                csv.Columns.Add("System.DateTime");
                csv.Columns.Add("System.Boolean");
                csv.Columns.Add("System.String");
                csv.Columns.Add("System.String");
                csv.Columns.Add("System.Int32");
                Assert.True(csv.Read());

                Assert.Equal(3.5m, csv.GetDecimal(0));
                Assert.Equal(new DateTime(2024, 2, 29), csv.GetDateTime(1));
                Assert.True(csv.GetBoolean(2));
                Assert.Equal(typeof(bool), csv.GetFieldType(2));
                // A quoted empty field is a real empty string, while the unquoted empty field in
                // column 4 is DBNull, even though both columns are String.
                Assert.False(csv.IsDBNull(3));
                Assert.Equal("", csv.GetString(3));
                Assert.True(csv.IsDBNull(4));
                Assert.True(csv.IsDBNull(5));
                // An empty Int32 field is DBNull, so the typed getter throws instead of returning
                // zero.
                Assert.Throws<InvalidCastException>(() => csv.GetInt32(5));
            }
        }

        private static Stream MakeWorkbook()
        {
            // The spreadsheet main namespace, reused as the xmlns attribute of every part below.
            const string main = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
            const string sheetType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
            MemoryStream data = new MemoryStream();
            // leaveOpen is true, so disposing the archive writes its central directory without
            // closing the MemoryStream that is returned.
            using (ZipArchive zip = new ZipArchive(data, ZipArchiveMode.Create, true))
            {
                Action<string, string> add = (name, xml) =>
                {
                    // Each entry's writer is disposed before the next entry is created, since
                    // ZipArchive in Create mode allows only one entry stream open for writing at a
                    // time.
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.UTF8))
                        writer.Write(xml);
                };
                add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + "<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>"
                    + "<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>"
                    + "<Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"/></Types>");
                // Sheet ids with gaps, as in a workbook after sheets are deleted or added.
                add("xl/workbook.xml", "<workbook " + main + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets>"
                    + "<sheet name=\"Totals\" sheetId=\"5\" r:id=\"rId2\"/><sheet name=\"People\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"" + sheetType + "\" Target=\"worksheets/sheet1.xml\"/>"
                    + "<Relationship Id=\"rId2\" Type=\"" + sheetType + "\" Target=\"worksheets/sheet2.xml\"/></Relationships>");
                // Style index 1 selects the second xf, numFmtId 14, a built-in date format, so
                // C2's serial number is read back as the date string the XLSX test expects.
                add("xl/styles.xml", "<styleSheet " + main + "><cellXfs><xf numFmtId=\"0\"/><xf numFmtId=\"14\"/></cellXfs></styleSheet>");
                // Shared strings by index: 0 Id, 1 Name, 2 the two-run header, 3 the name value
                // used in both sheets.
                add("xl/sharedStrings.xml", "<sst " + main + "><si><t>Id</t></si><si><t>Name</t></si><si><r><t>Jo</t></r><r><t>ined</t></r></si><si><t>Smith, Anna</t></si></sst>");
                // Only rows 1, 2 and 4 are written; the reader has to account for the absent row
                // 3.
                add("xl/worksheets/sheet1.xml", "<worksheet " + main + "><sheetData>"
                    + "<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c><c r=\"C1\" t=\"s\"><v>2</v></c></row>"
                    + "<row r=\"2\"><c r=\"A2\"><v>1</v></c><c r=\"B2\" t=\"s\"><v>3</v></c><c r=\"C2\" s=\"1\"><v>44259</v></c></row>"
                    + "<row r=\"4\"><c r=\"A4\"><v>2</v></c></row></sheetData></worksheet>");
                // This sheet's single row has no row or cell references and holds a shared string,
                // a formula with a cached value and a boolean cell.
                add("xl/worksheets/sheet2.xml", "<worksheet " + main + "><sheetData>"
                    + "<row><c t=\"s\"><v>3</v></c><c><f>1+1</f><v>9.25</v></c><c t=\"b\"><v>1</v></c></row></sheetData></worksheet>");
            }
            // Rewinds past what the archive wrote, so the reader starts at the beginning of the
            // zip.
            data.Position = 0;
            return data;
        }
    }
}

using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// Reads the cells of one worksheet part of an Office Open XML workbook as text.
/// </summary>
internal class WorksheetReader
{
	/// <summary>
	/// The sheet's cells by row and column, from A1 to the last cell used; empty cells hold "".
	/// </summary>
	public string[,] Rows;

	private XlsxWorkbookReader workbook;

	private struct Cell
	{
		public int row;
		public int column;
		public string value;
	}

	public WorksheetReader(byte[] data, XlsxWorkbookReader workbook)
	{
		this.workbook = workbook;
		XmlDocument x = new XmlDocument();
		x.XmlResolver = null;
		using (MemoryStream buffer = new MemoryStream(data))
		{
			x.Load(buffer);
		}
		XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
		nsm.AddNamespace("default", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");

		ArrayList cells = new ArrayList();
		int rowCount = 0;
		int columnCount = 0;
		int row = -1;
		foreach (XmlNode rowNode in x.SelectNodes("default:worksheet/default:sheetData/default:row", nsm))
		{
			// Rows and cells without a reference follow the one before them.
			XmlAttribute rowRef = rowNode.Attributes["r"];
			row = rowRef != null ? int.Parse(rowRef.Value, CultureInfo.InvariantCulture) - 1 : row + 1;
			int column = -1;
			foreach (XmlNode cellNode in rowNode.SelectNodes("default:c", nsm))
			{
				XmlAttribute cellRef = cellNode.Attributes["r"];
				column = cellRef != null ? GetColumnIndex(cellRef.Value) : column + 1;
				Cell cell = new Cell();
				cell.row = row;
				cell.column = column;
				cell.value = GetValue(cellNode, nsm);
				cells.Add(cell);
				rowCount = Math.Max(rowCount, row + 1);
				columnCount = Math.Max(columnCount, column + 1);
			}
		}

		Rows = new string[rowCount, columnCount];
		for (int r = 0; r < rowCount; r++)
		{
			for (int c = 0; c < columnCount; c++)
				Rows[r, c] = "";
		}
		foreach (Cell cell in cells)
			Rows[cell.row, cell.column] = cell.value;
	}

	/// <summary>
	/// Turns the letters of a reference such as "AB12" into a 0-based column index.
	/// </summary>
	private static int GetColumnIndex(string reference)
	{
		int column = 0;
		for (int i = 0; i < reference.Length && char.IsLetter(reference[i]); i++)
			column = column * 26 + (char.ToUpperInvariant(reference[i]) - 'A' + 1);
		return column - 1;
	}

	private string GetValue(XmlNode cellNode, XmlNamespaceManager nsm)
	{
		XmlAttribute type = cellNode.Attributes["t"];
		string cellType = type != null ? type.Value : "n";
		if (cellType == "inlineStr")
		{
			XmlNode inline = cellNode.SelectSingleNode("default:is", nsm);
			return inline != null ? inline.InnerText : "";
		}
		XmlNode valueNode = cellNode.SelectSingleNode("default:v", nsm);
		if (valueNode == null)
			return "";
		string value = valueNode.InnerText;
		switch (cellType)
		{
			case "s":
				return (string)workbook.sharedStrings[int.Parse(value, CultureInfo.InvariantCulture)];
			case "b":
				return value == "1" ? "TRUE" : "FALSE";
			case "n":
				XmlAttribute style = cellNode.Attributes["s"];
				if (style != null)
					return FormatNumber(value, int.Parse(style.Value, CultureInfo.InvariantCulture));
				return value;
			default:
				return value;
		}
	}

	/// <summary>
	/// Gives a number whose cell format is a date or time format as that date or time; other
	/// numbers stay as written.
	/// </summary>
	private string FormatNumber(string value, int styleIndex)
	{
		if (styleIndex < 0 || styleIndex >= workbook.cellFormats.Count)
			return value;
		string formatId = ((XlsxWorkbookReader.CellFormat)workbook.cellFormats[styleIndex]).formatId;
		bool isDate;
		bool isTime;
		XlsxWorkbookReader.NumberFormat format = workbook.numberFormats[formatId] as XlsxWorkbookReader.NumberFormat;
		if (format != null)
		{
			isDate = format.isDateFormat;
			isTime = format.isTimeFormat;
		}
		else
		{
			// Built-in formats: 14-17 dates, 18-21 and 45-47 times, 22 date and time.
			int id = int.Parse(formatId, CultureInfo.InvariantCulture);
			isDate = (id >= 14 && id <= 17) || id == 22;
			isTime = (id >= 18 && id <= 22) || (id >= 45 && id <= 47);
		}
		double serial;
		if (!(isDate || isTime) || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out serial))
			return value;
		DateTime date = workbook.uses1904Dates ? new DateTime(1904, 1, 1).AddDays(serial) : DateTime.FromOADate(serial);
		string pattern = isDate ? (isTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd") : "HH:mm:ss";
		return date.ToString(pattern, CultureInfo.InvariantCulture);
	}
}

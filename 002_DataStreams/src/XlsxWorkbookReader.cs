/*
 * Reads an Office Open XML workbook from a stream inside the constructor. It opens the package as
 * a zip archive and uses [Content_Types].xml to find the workbook, styles and shared strings
 * parts. It loads number formats, cell formats and shared strings into public fields, then reads
 * the sheet list and the workbook's relationships file to tie each sheet to its worksheet part.
 * Each visible sheet's bytes go to WorksheetReader together with this reader, and the resulting
 * Rows and the sheet's name are stored in Sheets, SheetNames and SheetIndexes. The format tables,
 * shared strings and uses1904Dates are all set before the first WorksheetReader is created.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;

/// <summary>
/// Reader for Office Open XML workbooks
/// </summary>
internal class XlsxWorkbookReader : WorkbookReaderBase
{
	/// <summary>
	/// Set only when workbookPr carries date1904 with the value "1"; otherwise it stays false.
	/// </summary>
	public bool uses1904Dates;

	/// <summary>
	/// Keyed by the numFmtId string of each custom numFmt in the styles part, so built-in format
	/// ids never get an entry here.
	/// </summary>
	public Hashtable numberFormats = new Hashtable();
	/// <summary>
	/// Kept in si order, so a shared-string index equals a position in this list.
	/// </summary>
	public ArrayList sharedStrings = new ArrayList();

	/// <summary>
	/// Holds one CellFormat per cellXfs/xf in document order, so a style index selects its entry by
	/// position.
	/// </summary>
	public ArrayList cellFormats = new ArrayList();

	public class NumberFormat
	{
		public bool isDateFormat=false;
		public bool isTimeFormat=false;
		public NumberFormat() {}
	}

	public class CellFormat
	{
		public string formatId=null;
		public CellFormat() {}
	}

	private struct SheetInfo
	{
		public string sheetName;
		public int sheetId;
		public string relationId;
		public string target;
		public bool isHidden;
	}
	/// <summary>
	/// Creates a new Excel file reader object
	/// </summary>
	/// <param name="data">The data to read from</param>
	public XlsxWorkbookReader(Stream data)
	{
		ZipArchiveReader handler = new ZipArchiveReader(data);
		string workbookPath=null;
		string ssPath = null;
		string stylePath = null;
		// The [Content_Types].xml will map the proper files to deal with
		using (System.IO.MemoryStream buffer = new System.IO.MemoryStream(handler.GetDataBuffer("[Content_Types].xml")))
		{
			XmlDocument x = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			x.XmlResolver = null;
			x.Load(buffer);
			XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
			nsm.AddNamespace("default", "http://schemas.openxmlformats.org/package/2006/content-types");
			// The workbook and styles overrides must be present: if either is missing,
			// SelectSingleNode returns null and reading Attributes throws. The leading '/' of
			// PartName is trimmed to give a path from the package root.
			workbookPath = x.SelectSingleNode("default:Types/default:Override[@ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml']", nsm).Attributes["PartName"].Value.TrimStart('/');
			XmlNode node = x.SelectSingleNode("default:Types/default:Override[@ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml']", nsm);
			// The shared strings part is optional; without it ssPath stays null and sharedStrings
			// stays empty.
			if (node != null)
			{
				ssPath = node.Attributes["PartName"].Value.TrimStart('/');
			}
			
			stylePath = x.SelectSingleNode("default:Types/default:Override[@ContentType='application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml']", nsm).Attributes["PartName"].Value.TrimStart('/');

		}

		// Pull in the number formats and the cell formats
		using (System.IO.MemoryStream buffer = new System.IO.MemoryStream(handler.GetDataBuffer(stylePath)))
		{
			XmlDocument x = new XmlDocument();
			x.XmlResolver = null;
			x.Load(buffer);
			XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
			nsm.AddNamespace("default", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
			XmlNodeList customFormatCells = x.SelectNodes("default:styleSheet/default:numFmts/default:numFmt", nsm);
			foreach (XmlNode node in customFormatCells)
			{
				string fmtCode = node.Attributes["formatCode"].Value;
				string fmtId = node.Attributes["numFmtId"].Value;
				NumberFormat currentFormat = new NumberFormat();
				// A colon beside "mm" marks a time. For example, "h:mm" sets isTimeFormat but not
				// isDateFormat.
				if (fmtCode.IndexOf("mm:")>-1 || fmtCode.IndexOf(":mm")>-1)
				{
					currentFormat.isTimeFormat = true;
				}
				// For example, "m/d/yyyy" matches both "m/" and "yy", so it is a date. "yyyy-mm-dd
				// h:mm" matches both tests, so it sets both flags.
				if (fmtCode.IndexOf("mmm")>-1 || fmtCode.IndexOf("m/")>-1 || fmtCode.IndexOf("/m")>-1 || fmtCode.IndexOf("yy")>-1)
				{
					currentFormat.isDateFormat = true;
				}
				numberFormats[fmtId] = currentFormat;
			}
			XmlNodeList cellFormatArr = x.SelectNodes("default:styleSheet/default:cellXfs/default:xf", nsm);
			foreach (XmlNode node in cellFormatArr)
			{
				CellFormat format = new CellFormat();
				format.formatId = node.Attributes["numFmtId"].Value;
				cellFormats.Add(format);
			}
		}

		// Load the shared strings
		if (ssPath != null)
		{
			using (System.IO.MemoryStream buffer = new System.IO.MemoryStream(handler.GetDataBuffer(ssPath)))
			{
				XmlDocument x = new XmlDocument();
				x.XmlResolver = null;
				x.Load(buffer);
				XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
				nsm.AddNamespace("default", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
				// Each si is one string: its t, or the t of its rich-text runs joined, so the
				// indices stay those of the cells.
				XmlNodeList strings = x.SelectNodes("default:sst/default:si", nsm);
				foreach (XmlNode node in strings)
				{
					string text = "";
					foreach (XmlNode run in node.SelectNodes("default:t|default:r/default:t", nsm))
						text += run.InnerText;
					sharedStrings.Add(text);
				}
			}
		}

		SheetInfo[] sheetList = null;
		Hashtable intToSheetList = new Hashtable();
		using (System.IO.MemoryStream buffer = new System.IO.MemoryStream(handler.GetDataBuffer(workbookPath)))
		{
			XmlDocument x = new XmlDocument();
			x.XmlResolver = null;
			x.Load(buffer);
			XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
			nsm.AddNamespace("default", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
			nsm.AddNamespace("r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			XmlNodeList sheets = x.SelectNodes("default:workbook/default:sheets/default:sheet", nsm);
			sheetList = new SheetInfo[sheets.Count];
			// Sheet ids need not run 1..n once sheets are deleted or added, so each sheet's slot is
			// the rank of its id among the ids of all the sheets.
			ArrayList sheetIds = new ArrayList();
			foreach (XmlNode sheetNode in sheets)
				sheetIds.Add(int.Parse(sheetNode.Attributes["sheetId"].Value));
			sheetIds.Sort();
			for (int i=0; i<sheets.Count; i++)
			{
				XmlNode sheetNode = sheets[i];
				SheetInfo sheetInfo = new SheetInfo();
				sheetInfo.sheetName = sheetNode.Attributes["name"].Value;
				sheetInfo.sheetId = int.Parse(sheetNode.Attributes["sheetId"].Value);
				// Worked example: with ids 1, 3 and 4, the sheet with id 3 gets slot 1.
				int slot = sheetIds.IndexOf(sheetInfo.sheetId);
				sheetInfo.relationId = sheetNode.Attributes["r:id"].Value;
				XmlAttribute state = sheetNode.Attributes["state"];
				if (state != null && state.Value == "hidden")
				{
					sheetInfo.isHidden = true;
				}
				else
				{
					// Only visible sheets are counted, and this total sizes Sheets and SheetNames
					// below.
					SheetTotal++;
				}
				// Maps each relation id to its slot, so the relationships file below can set the
				// target of the right sheet.
				intToSheetList[sheetInfo.relationId] = slot;
				sheetList[slot] = sheetInfo;
			}

			// Determine if the workbook is using the 1904 date system. It's not specified by default
			// ECMA 376 v4, 3.3.1.76

			XmlNode workbookProperties = x.SelectSingleNode("default:workbook/default:workbookPr", nsm);
			if (workbookProperties != null && workbookProperties.Attributes["date1904"] != null)
			{
				if (workbookProperties.Attributes["date1904"].Value == "1")
				{
					this.uses1904Dates = true;
				}
			}
		}

		// open up the workbook references to match the files with the proper sheet
		string refListPath = "";
		// Only Name is used, which is the file part of the workbook path.
		System.IO.FileInfo path = new System.IO.FileInfo(workbookPath);
		if (workbookPath.IndexOf("/") > -1)
		{

			// Worked example: "xl/workbook.xml" gives "xl/", so the relationships are read from
			// "xl/_rels/workbook.xml.rels". A workbook at the root leaves the prefix empty.
			refListPath = workbookPath.Substring(0, workbookPath.LastIndexOf("/")+1);
		}
		using (System.IO.MemoryStream buffer = new System.IO.MemoryStream(handler.GetDataBuffer(refListPath+"_rels/"+path.Name+".rels")))
		{
			XmlDocument x = new XmlDocument();
			x.XmlResolver = null;
			x.Load(buffer);
			XmlNamespaceManager nsm = new XmlNamespaceManager(x.NameTable);
			nsm.AddNamespace("default", "http://schemas.openxmlformats.org/package/2006/relationships");
			XmlNodeList refs = x.SelectNodes("default:Relationships/default:Relationship[@Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet']", nsm);
			for (int i=0; i<refs.Count; i++)
			{
				XmlNode curRef = refs[i];
				// Target is relative to the workbook's folder, so it gets refListPath as a prefix.
				// For example, "worksheets/sheet1.xml" becomes "xl/worksheets/sheet1.xml".
				sheetList[(int)intToSheetList[curRef.Attributes["Id"].Value]].target = refListPath+curRef.Attributes["Target"].Value;
			}
		}
		Sheets = new string[SheetTotal][,];
		SheetNames = new string[SheetTotal];

		int worksheetTracker = 0;
		// Visible sheets are numbered densely in sheetId order, so hidden sheets leave no gaps in
		// SheetNames or Sheets.
		for (int i=0; i<sheetList.Length; i++)
		{
			SheetInfo info = sheetList[i];
			if (!info.isHidden)
			{
				// Every visible sheet is parsed here in the constructor, so all the rows are held
				// in memory once construction ends.
				WorksheetReader sheet = new WorksheetReader(handler.GetDataBuffer(info.target), this);
				SheetIndexes[info.sheetName] = worksheetTracker;
				SheetNames[worksheetTracker] = info.sheetName;
				Sheets[worksheetTracker] = sheet.Rows;
				worksheetTracker++;
			}
		}
	}
}

/*
 * Holds a loaded workbook as one string grid per sheet, indexed [row, column], plus the sheet
 * names and count.
 */
using System.Collections;

internal abstract class WorkbookReaderBase
{
	public string[][,]					Sheets;
	public string[]						SheetNames;
	public int							SheetTotal;
	/// <summary>
	/// Keys are compared without regard to case, so GetSheetIndex("DATA") and GetSheetIndex("Data")
	/// find the same entry.
	/// </summary>
	public Hashtable					SheetIndexes = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);

	public WorkbookReaderBase()
	{
	}
}

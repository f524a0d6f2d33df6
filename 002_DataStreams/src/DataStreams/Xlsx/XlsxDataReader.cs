using System.IO;
using DataStreams.Common;

namespace DataStreams.Xlsx
{
	/// <summary>
	/// Reads the current sheet of an Office Open XML (.xlsx) workbook as an IDataReader.
	/// </summary>
	public sealed class XlsxDataReader : SpreadsheetDataReader
	{
		public XlsxDataReader(string fileName)
			: base(new XlsxReader(fileName))
		{
		}

		public XlsxDataReader(Stream inputStream)
			: base(new XlsxReader(inputStream))
		{
		}
	}
}

using System.IO;
using DataStreams.Common;

namespace DataStreams.Xlsx
{
	/// <summary>
	/// Reads the sheets of an Office Open XML (.xlsx) workbook.
	/// </summary>
	public sealed class XlsxReader : SpreadsheetReader
	{
		public XlsxReader(string fileName)
			: base(fileName)
		{
			using (Stream inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				Load(new XlsxWorkbookReader(inputStream));
			}
		}

		public XlsxReader(Stream inputStream)
			: base(inputStream)
		{
			Load(new XlsxWorkbookReader(inputStream));
		}
	}
}

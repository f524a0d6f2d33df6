using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Reads the parts of a zip package, such as an Office Open XML workbook.
/// </summary>
internal class ZipArchiveReader
{
	private ZipArchive archive;

	/// <summary>
	/// Opens the package; the stream must stay open while parts are read.
	/// </summary>
	public ZipArchiveReader(Stream data)
	{
		archive = new ZipArchive(data, ZipArchiveMode.Read, true);
	}

	/// <summary>
	/// Returns the bytes of the part at the specified path. Part names are matched without
	/// regard to case, as the packaging conventions ask.
	/// </summary>
	public byte[] GetDataBuffer(string path)
	{
		ZipArchiveEntry entry = archive.GetEntry(path);
		for (int i = 0; entry == null && i < archive.Entries.Count; i++)
		{
			if (string.Equals(archive.Entries[i].FullName, path, StringComparison.OrdinalIgnoreCase))
				entry = archive.Entries[i];
		}
		if (entry == null)
			throw new InvalidDataException("Part " + path + " is missing from the package.");
		using (Stream input = entry.Open())
		using (MemoryStream buffer = new MemoryStream())
		{
			input.CopyTo(buffer);
			return buffer.ToArray();
		}
	}
}

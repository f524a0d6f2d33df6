/*
 * Treats two FileInfo objects as equal when their last write times match, and hashes each one by
 * its full path.
 */
using System.Collections.Generic;
using System.IO;

namespace ZalriLio.Versioning.Core.DatabaseRefresh.Filesystem
{
	internal class DateModifiedFileInfoComparer : IEqualityComparer<FileInfo>
	{
		public bool Equals(FileInfo f1, FileInfo f2)
		{
			return f1.LastWriteTime == f2.LastWriteTime;
		}

		public int GetHashCode(FileInfo fi)
		{
			return fi.FullName.GetHashCode();
		}
	}
}

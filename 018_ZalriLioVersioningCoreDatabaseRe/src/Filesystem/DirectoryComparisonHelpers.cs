/*
 * Finds files that are new or changed between two file lists, matching paths case-insensitively
 * through FilePathFileInfoComparer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZalriLio.Versioning.Core.DatabaseRefresh.Filesystem
{
    public static class DirectoryComparisonHelpers
    {
        public static IEnumerable<FileInfo> CompareDirsForNewFiles(IEnumerable<FileInfo> oldList, IEnumerable<FileInfo> newList)
        {
            FilePathFileInfoComparer comparer = new FilePathFileInfoComparer();
            // Except keeps the distinct newList files whose path is absent from oldList; old
            // C:\a\X.sql against new c:\A\x.sql and c:\a\y.sql yields only y.sql.
            return (from file in newList
                    select file).Except(oldList, comparer);
        }

        public static IEnumerable<FileInfo> CompareDirsForChangedFiles(IEnumerable<FileInfo> oldList, IEnumerable<FileInfo> newList)
        {
            DateModifiedFileInfoComparer dateModifiedFileInfoComparer = new DateModifiedFileInfoComparer();
            FilePathFileInfoComparer filePathFileInfoComparer = new FilePathFileInfoComparer();

            // First drops files that the date-modified comparer finds equal to one in oldList,
            // then keeps only paths that also exist in oldList, so brand-new files are excluded.
            return (from file in newList
                    select file).Except(oldList, dateModifiedFileInfoComparer).Intersect(oldList, filePathFileInfoComparer);
        }
    }

    public sealed class FilePathFileInfoComparer : IEqualityComparer<FileInfo>
    {
        public bool Equals(FileInfo f1, FileInfo f2)
        {
            return f1 != null && f2 != null && string.Equals(f1.FullName, f2.FullName, StringComparison.OrdinalIgnoreCase);
        }

        public int GetHashCode(FileInfo fi)
        {
            // Lowercases the path so paths that differ only in case hash alike, as Equals
            // requires.
            return fi.FullName.ToLowerInvariant().GetHashCode();
        }
    }
}

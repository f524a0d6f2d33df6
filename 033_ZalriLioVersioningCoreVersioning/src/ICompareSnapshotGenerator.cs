/*
 * Contract for writing a project's database schema snapshot to a file; outputPath may be left
 * null.
 */
using System.IO;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.VersioningProjectSqlCompare
{
    public interface ICompareSnapshotGenerator
    {
        FileInfo GenerateSnapshotFromDatabase(IDatabaseProject databaseProject, string outputPath = null);
    }
}

/*
 * Contract for producing schema differences: one method compares a project snapshot package with
 * the snapshot stored in the target, and the other compares that stored snapshot with the live
 * target database.
 */
using System.IO;
using ZalriLio.Versioning.Core.Connections;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.SnapshotPackaging
{
    public interface ISnapshotComparison
    {
        IDatabaseDifferences SnapshotPackageToStoredTargetSnapshot(IDatabase shadowSnapshot, IDatabase targetDatabaseSnapshot, FileInfo projectSnapshotPackageFile, DatabaseConnectionInfo targetConnection, DatabaseProjectSettings settings, IComparisonOptions comparisonOptions);
        IDatabaseDifferences StoredTargetSnapshotToTargetDatabase(IDatabase storedTargetSnapshot, IDatabase currentTargetSnapshot, DatabaseConnectionInfo targetConnection, DatabaseProjectSettings settings, IComparisonOptions comparisonOptions);
    }
}

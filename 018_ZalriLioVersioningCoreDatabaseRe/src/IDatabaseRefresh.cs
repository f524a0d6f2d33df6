/*
 * Declares a refresh of a database project that takes the current pending changes, returns a
 * collection of pending changes, optionally compares data, accepts a cancellation token and
 * reports new and modified files through out lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IDatabaseRefresh
    {
        IReadOnlyCollection<IPendingChange> Refresh(
            IDatabaseProject databaseProject,
            IReadOnlyCollection<IPendingChange> inputPendingChanges,
            bool doDataCompare,
            CancellationToken cancellationToken,
            out IList<FileInfo> newFiles,
            out IList<FileInfo> modifiedFiles,
            string sourceDatabaseName = "",
            FileInfo sourceSnap = null
        );
    }
}

/*
 * Declares the contract for synchronizing a database project from a source connection, given a
 * sync type and the pending changes, with the files created and modified reported back through the
 * two out lists.
 */
using System.IO;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using System.Collections.Generic;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IDatabaseProjectSynchronization
    {
        void SyncDatabaseWithProject(IDatabaseProject databaseProject,
                                     ProjectSyncType syncType,
                                     IEnumerable<IPendingChange> pendingChanges,
                                     DatabaseConnectionInfo syncSource,
                                     out IList<FileInfo> newFiles,
                                     out IList<FileInfo> modifiedFiles);
    }
}

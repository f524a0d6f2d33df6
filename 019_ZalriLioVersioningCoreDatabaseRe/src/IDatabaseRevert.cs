/*
 * Contract for building revert SQL for a project's pending changes, either returned as text or
 * executed with cancellation support.
 */
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.VersioningProject;
using System.Collections.Generic;
using System.Threading;

namespace ZalriLio.Versioning.Core.DatabaseRevert
{
    public interface IDatabaseRevert
    {
        string GenerateRevertSql(IDatabaseProject databaseProject, IEnumerable<IPendingChange> inputPendingChanges);

        void Revert(IDatabaseProject databaseProject, IEnumerable<IPendingChange> inputPendingChanges, CancellationToken cancellationToken);
    }
}

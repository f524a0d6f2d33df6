/*
 * Picks which pending changes should be written into the offline schema model from the sandbox
 * database and hands them to the project synchronizer. A change is kept only if it is selected,
 * its object type is among the configured types, and it is not the schema holding the migration
 * log.
 */
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using ZalriLio.Versioning.Engine.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZalriLio.Versioning.Core.DatabaseSync
{
    public class DatabaseOfflineSchemaModelSync
    {
        private readonly IDatabaseProjectSynchronization _databaseProjectSynchronization;
        private readonly ILogger _logger;

        public DatabaseOfflineSchemaModelSync(IDatabaseProjectSynchronization databaseProjectSynchronization, ILogger logger)
        {
            _databaseProjectSynchronization = databaseProjectSynchronization;
            _logger = logger;
        }

        public void SyncToOfflineSchemaModelFromSandbox(IDatabaseProject databaseProject, IEnumerable<PendingChanges.IPendingChange> pendingChanges, CancellationToken cancellationToken, out IList<System.IO.FileInfo> newFiles, out IList<System.IO.FileInfo> modifiedFiles)
        {
            newFiles = new List<System.IO.FileInfo>();
            modifiedFiles = new List<System.IO.FileInfo>();

            // Object types are matched by comparing the change's ObjectType string,
            // case-sensitively, with each configured type's ToString() text. The migration-log
            // schema name, by contrast, is compared ignoring case.
            var modifiedObjectChanges = pendingChanges.Where(s => s.Selected && !(s.ObjectType == "Schema" && s.ObjectName.Equals(databaseProject.Settings.MigrationLogSchemaName, StringComparison.InvariantCultureIgnoreCase)) &&
                databaseProject.Settings.SyncToOfflineSchemaModelObjectTypes.Select(ty => ty.ToString()).Contains(s.ObjectType)).ToList();

            // Returning here leaves newFiles and modifiedFiles as the empty lists assigned above,
            // so callers never receive null.
            if (!modifiedObjectChanges.Any())
            {
                return;
            }

            _logger.Info("    " + ProgressStage.UpdateOsmFiles.GetDescription());
            _databaseProjectSynchronization.SyncDatabaseWithProject(databaseProject, 
                ProjectSyncType.OfflineSchemaModel, 
                modifiedObjectChanges, 
                databaseProject.SandboxDatabaseProperties, out newFiles, out modifiedFiles);
        }
    }
}

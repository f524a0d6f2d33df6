using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.VersioningProject;
using ReadyRoll.Comparison;

namespace ZalriLio.Versioning.Core.DatabaseSync
{
    /// <summary>
    /// Turns a project's pending changes into migration scripts and keeps programmable object files
    /// in the project in step with them.
    /// </summary>
    public interface IDatabaseSync
    {
        /// <summary>
        /// Combined operation: writes a migration for the pending changes and syncs programmable
        /// objects, returning the new migration path plus the files created and changed on disk.
        /// </summary>
        void GenerateMigrationScriptAndSyncProgrammableObjects(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> pendingChanges, CancellationToken cancellationToken,
                                                               out string generatedMigrationFilePath, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles);

        /// <summary>
        /// Generates and writes a deployment script to disk containing the PendingChanges for the project. Schema changes are
        /// added as a new migration.
        /// </summary>
        string GenerateMigrationScriptSql(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> includedChanges);

        /// <summary>
        /// Generates a default migration and add it to the synchronization group of the project
        /// </summary>
        /// <param name="differences">Changes compared to current version. Last version include all changes.</param>
        /// <returns>Migration object added to the synchronization group of the project </returns>
        DeployOnceMigration GenerateImportMigration(IDatabaseProject databaseProject, IDatabaseDifferences differences, IReadOnlyCollection<IPendingChange> includedChanges, out string generatedMigrationFilePath);

        /// <summary>
        /// Directly synchronizes programmable objects from the pending changes to the target database as required by the project configuration.
        /// </summary>
        void SyncProgrammableObjects(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> pendingChanges, DatabaseConnectionInfo targetConnProperties,
                                     out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, out IList<FileInfo> newUnsupportedFiles);

    }
}

/*
 * Regenerates a project folder's script files from a database comparison and reports which files
 * were added or changed. SyncDatabaseWithProject picks a target folder and object-type list from
 * the sync type, then records the files already in that folder. It temporarily points the
 * project's ProjectFolder at the target folder, so the metadata file and the comparison both work
 * there. Once ProjectComparisonService has run, it restores the folder and deletes the metadata
 * file. Last, it passes the recorded files to IProjectModelImporter, which works out the new and
 * modified files. The project object is changed for the length of the call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public class DatabaseProjectSynchronization : IDatabaseProjectSynchronization
    {
        private readonly ProjectComparisonService _projectComparisonService;
        private readonly IProjectModelImporter _projectModelImporter; 

        public DatabaseProjectSynchronization(ProjectComparisonService projectComparisonService, IProjectModelImporter projectModelImporter)
        {
            _projectComparisonService = projectComparisonService;
            _projectModelImporter = projectModelImporter;
        }

        public void SyncDatabaseWithProject(IDatabaseProject databaseProject, ProjectSyncType syncType,
            IEnumerable<IPendingChange> pendingChanges, DatabaseConnectionInfo syncSource,
            out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles)
        {
            DirectoryInfo folder;
            IEnumerable<DatabaseObjectType> objectTypes;
            bool isConvertProjectMode;

            // DeployChanges runs the comparison in convert-project mode and OfflineSchemaModel
            // does not. Any other value throws before the filesystem is touched.
            switch (syncType)
            {
                case ProjectSyncType.DeployChanges:
                    folder = databaseProject.DeployChangesDirectory;
                    objectTypes = databaseProject.Settings.DeployChangesImportObjectTypes;
                    isConvertProjectMode = true;
                    break;
                case ProjectSyncType.OfflineSchemaModel:
                    folder = databaseProject.SchemaModelDirectory;
                    objectTypes = databaseProject.Settings.SyncToOfflineSchemaModelObjectTypes;
                    isConvertProjectMode = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(syncType), syncType, null);
            }

            if (!folder.Exists)
            {
                folder.Create();
            }

            // This is the "before" snapshot the importer compares against. The generated metadata
            // file is left out by name because it is not a script.
            var filesBeforeSync = folder.GetFiles("*.*", SearchOption.AllDirectories)
                .Where(file => file.Name != "ZalriLioDatabaseInfo.xml")
                .ToList();

            // This stays null if metadata generation throws, so the cleanup below has nothing to
            // delete.
            FileInfo databaseProjectMetadataFile = null;
            var originalProjectFolder = databaseProject.ProjectFolder;

            try
            {
                // CreateProjectMetadataFile and the comparison both read ProjectFolder, so they
                // must see the target folder rather than the project root.
                databaseProject.ProjectFolder = folder;

                databaseProjectMetadataFile = DatabaseProjectMetadataGenerator.CreateProjectMetadataFile(databaseProject);

                _projectComparisonService.CompareWithProject(databaseProject, syncType, pendingChanges, folder, objectTypes, isConvertProjectMode, syncSource);
            }
            finally
            {
                try
                {
                    // A failed delete is ignored so the ProjectFolder restore below still runs.
                    databaseProjectMetadataFile?.Delete();
                }
                catch
                {
                    // ignored
                }

                // The original folder is restored even when the comparison throws, so the caller
                // never sees the temporary folder left on the project.
                databaseProject.ProjectFolder = originalProjectFolder;
            }

            // Runs only after a successful comparison, and with ProjectFolder already restored.
            // The importer fills the out lists by comparing the folder against filesBeforeSync.
            _projectModelImporter.ImportProjectModel(databaseProject, folder, filesBeforeSync, out newFiles, out modifiedFiles);
        }
    }
}

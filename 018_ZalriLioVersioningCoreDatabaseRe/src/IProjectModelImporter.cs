/*
 * Declares importing a project model into a destination folder, given the files present before
 * sync, with new and modified files reported through out lists, and converting project files into
 * MigrationRef entries.
 */
using System.IO;
using ZalriLio.Versioning.Core.VersioningProject;
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IProjectModelImporter
    {
        void ImportProjectModel(
            IDatabaseProject databaseProject,
            DirectoryInfo destinationFolder,
            IList<FileInfo> beforeSyncFiles,
            out IList<FileInfo> newFiles,
            out IList<FileInfo> modifiedFiles);

        IList<MigrationRef> ConvertFileListToMigrRefs(
            IDatabaseProject databaseProject,
            IEnumerable<FileInfo> projectFiles);
    }
}

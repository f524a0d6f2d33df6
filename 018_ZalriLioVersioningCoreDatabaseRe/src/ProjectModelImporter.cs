/*
 * After a sync has written into a project folder, finds the .sql files that are new or modified
 * compared with a snapshot taken before the sync, leaving out two settings file names. Each of
 * those files is then reparsed to make it rerunnable, and a file is rewritten only when the parser
 * reports a change. The new and modified lists are handed back through out parameters. A separate
 * method turns a list of files into MigrationRef values by loading each one as a migration.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Core.DatabaseRefresh.Filesystem;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.TransactSql;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using log4net;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "There are no fields that need disposal.")]
    public class ProjectModelImporter : IProjectModelImporter
    {
        /// <summary>
        /// Static log4net logger for per-file debug tracing; _logger carries the progress lines the
        /// user sees.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseProject));

        private readonly ILogger _logger;
        private readonly IDeployChangesMigrationLoader _deployChangesMigrationLoader;
        private readonly IRerunnableTransactSqlScriptParser _rerunnableTransactSqlScriptParser;
        private readonly ITransactSqlWriter _transactSqlWriter;

        public ProjectModelImporter(IDeployChangesMigrationLoader deployChangesMigrationLoader,
            IRerunnableTransactSqlScriptParser rerunnableTransactSqlScriptParser, ILogger logger, ITransactSqlWriter transactSqlWriter)
        {
            _deployChangesMigrationLoader = deployChangesMigrationLoader;
            _rerunnableTransactSqlScriptParser = rerunnableTransactSqlScriptParser;
            _logger = logger;
            _transactSqlWriter = transactSqlWriter;
        }

        public void ImportProjectModel(IDatabaseProject databaseProject, DirectoryInfo destinationFolder, IList<FileInfo> beforeSyncFiles, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles)
        {
            // Snapshot of every .sql file under the folder after the sync, recursive, to diff
            // against beforeSyncFiles.
            var projectFilesAfterSync = destinationFolder.GetFiles("*.sql", SearchOption.AllDirectories).Where(file => file.Name != "ZalriLioDatabaseInfo.xml").ToList();

            _logger.Info(@"        Updating project with new/changed files...");
            var compareDirsForNewFiles = DirectoryComparisonHelpers.CompareDirsForNewFiles(beforeSyncFiles, projectFilesAfterSync);
            newFiles = _exceptExcludedFiles(compareDirsForNewFiles).ToList();
            var compareDirsForChangedFiles = DirectoryComparisonHelpers.CompareDirsForChangedFiles(beforeSyncFiles, projectFilesAfterSync);
            modifiedFiles = _exceptExcludedFiles(compareDirsForChangedFiles).ToList();

            // The files in either list are the ones reformatted; the out lists themselves are
            // returned as built above.
            var changedFiles = newFiles.Union(modifiedFiles).ToList();
            _logger.Info(@"        Formatting project files...");
            _parseDeployChangesScripts(changedFiles, databaseProject.SqlDsp);
        }

        public IList<MigrationRef> ConvertFileListToMigrRefs(IDatabaseProject databaseProject, IEnumerable<FileInfo> projectFiles)
        {
            var migrationRefs = new List<MigrationRef>();
            // One file system info, built from the project root and settings, is shared by every
            // load in the loop.
            var fileSystemInfo = new ProjectFileSystemInfo(databaseProject.ProjectRootFolder.FullName, databaseProject.Settings);

            foreach (var migrationFile in projectFiles)
            {
                // Each file is read from disk as a migration, and its metadata ID and display name
                // form the reference; the result keeps the input order.
                var deployChangesMigrationObj = _deployChangesMigrationLoader.LoadMigrationFromDisk(migrationFile.FullName, fileSystemInfo);
                migrationRefs.Add(new MigrationRef(deployChangesMigrationObj.Metadata.Id, deployChangesMigrationObj.DisplayName));
            }

            return migrationRefs;
        }

        private static IEnumerable<FileInfo> _exceptExcludedFiles(IEnumerable<FileInfo> files)
        {
            // Exclusion compares exact file names with ordinal, case-sensitive string equality.
            return files.Where(x => x.Name != "FolderMappings.xml" && x.Name != "DatabaseSettings.xml");
        }

        private void _parseDeployChangesScripts(IEnumerable<FileInfo> projectFilesToParse, SqlDsp sqlDsp)
        {
            foreach (var fileInfo in projectFilesToParse)
            {
                TSqlScript tSqlScript;
                bool haveChanges;
                // The reader is disposed before any write-back, so the file is not held open when
                // it is rewritten.
                using (var streamReader = new StreamReader(fileInfo.FullName))
                {
                    Log.Debug($"Parsing Model Definition to ensure validity '{fileInfo.Name}'...");
                    haveChanges = _rerunnableTransactSqlScriptParser.MakeScriptRerunnable(streamReader, sqlDsp, true, out tSqlScript);
                }
                // Files the parser left alone are not rewritten, so their bytes on disk stay
                // unchanged.
                if (haveChanges)
                    _transactSqlWriter.WriteFragmentToFile(tSqlScript, fileInfo);
                Log.Debug($"Changed file: {fileInfo.FullName}");
            }
        }
    }
}

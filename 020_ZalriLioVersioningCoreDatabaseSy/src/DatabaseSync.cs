/*
 * Turns the differences between a project's sandbox and shadow databases into migration SQL and
 * project files. GenerateSyncSql builds that SQL by emitting schema changes from a comparison
 * built on the differences, followed by data changes from the static-data synchronizer.
 * GenerateMigrationScriptAndSyncProgrammableObjects first checks that the shadow needs no refresh.
 * It then optionally writes programmable-object files and creates and loads a new migration, and
 * finally records everything it collected as already imported in the sandbox database.
 * GenerateImportMigration also replaces databaseProject.Scripts with a set that includes the new
 * migration, so anything reading Scripts afterwards sees it.
 */
using System;
using System.Collections.Generic;
using static System.Environment;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.DatabaseSync.Properties;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.StaticData;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.MarkAsDeployed;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;

namespace ZalriLio.Versioning.Core.DatabaseSync
{
    sealed class DatabaseSync : IDatabaseSync
    {
        private readonly IDatabaseProjectSynchronization _databaseProjectSynchronization;
        private readonly ProjectComparisonService _projectComparisonService;
        private readonly IMarkAsDeployedService _markAsDeployedService;
        private readonly IProjectModelImporter _projectModelImporter;
        private readonly IStaticDataSynchronizer _staticDataSynchronizer;
        private readonly IShadowDeployTypeProvider _shadowDeployTypeProvider;
        private readonly IDeployChangesMigrationLoader _deployChangesMigrationLoader;
        private readonly IContextResetHeaderRemover _contextResetHeaderRemover;
        private readonly IMigrationGenerator _migrationGenerator;
        private readonly IDeployOnceMigrationLoader _migrationLoader;
        private readonly IMigrationSavingStrategyFactory _migrationSavingStrategyFactory;
        public DatabaseSync(
            IDatabaseProjectSynchronization databaseProjectSynchronization,
            ProjectComparisonService projectComparisonService,
            IMarkAsDeployedService markAsDeployedService,
            IProjectModelImporter projectModelImporter,
            IStaticDataSynchronizer staticDataSynchronizer,
            IShadowDeployTypeProvider shadowDeployTypeProvider,
            IDeployChangesMigrationLoader deployChangesMigrationLoader,
            IContextResetHeaderRemover contextResetHeaderRemover,
            IMigrationGenerator migrationGenerator,
            IDeployOnceMigrationLoader migrationLoader,
            IMigrationSavingStrategyFactory migrationSavingStrategyFactory)
        {
            _databaseProjectSynchronization = databaseProjectSynchronization;
            _projectComparisonService = projectComparisonService;
            _markAsDeployedService = markAsDeployedService;
            _projectModelImporter = projectModelImporter;
            _staticDataSynchronizer = staticDataSynchronizer;
            _shadowDeployTypeProvider = shadowDeployTypeProvider;
            _deployChangesMigrationLoader = deployChangesMigrationLoader;
            _contextResetHeaderRemover = contextResetHeaderRemover;
            _migrationGenerator = migrationGenerator;
            _migrationLoader = migrationLoader;
            _migrationSavingStrategyFactory = migrationSavingStrategyFactory;
        }

        /// <summary>
        /// Returns the migration SQL text without writing a migration file or changing the
        /// project's scripts. It returns null when no schema difference is selected and no table
        /// needs data synchronization. Unlike the import path, it passes the baseline migrations to
        /// the refresh check.
        /// </summary>
        public string GenerateMigrationScriptSql(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> includedChanges)
        {
            var migrationsPriorToBase = databaseProject.BaselineMigrations;
            ThrowErrorIfRefreshNeeded(databaseProject, migrationsPriorToBase);

            var differences = databaseProject.SandboxVsShadow;
            var differencesSelected = differences.Any(diff => diff.Selected);

            var dataDifferences = databaseProject.SandboxVsShadowData;
            // Data SQL is considered only when a data compare has run, its result is non-null and
            // at least one table needs synchronization.
            var dataDifferencesExist = databaseProject.DidDataCompare
                && dataDifferences != null
                && dataDifferences.TableDifferences.Any(x => x.NeedsSynchronization);

            if (!differencesSelected && !dataDifferencesExist)
            {
                return null;
            }

            // A single selected difference that does not permit a transaction sets this flag,
            // which makes GenerateSyncSql turn on existence checks and prepend a message.
            var anyUneligibleForTransactions = differences.Any(diff => diff.Selected && !diff.PermitsTransaction());

            return GenerateSyncSql(databaseProject, includedChanges, differences, differencesSelected, dataDifferencesExist, anyUneligibleForTransactions);
        }

        /// <summary>
        /// Main sync path. The migration is built only from the changes not excluded by regex.
        /// SyncProgrammableObjects below is given the full pendingChanges collection.
        /// </summary>
        public void GenerateMigrationScriptAndSyncProgrammableObjects(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> pendingChanges, CancellationToken cancellationToken, out string generatedMigrationFilePath, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles)
        {
            var changes = new List<IPendingChange>(pendingChanges.Where(x => !x.IsExcludedByRegex));
            newFiles = new List<System.IO.FileInfo>();
            modifiedFiles = new List<System.IO.FileInfo>();

            // With null as the baseline, any shadow deploy type other than None stops the whole
            // operation with RefreshNeededException before any file is written.
            ThrowErrorIfRefreshNeeded(databaseProject, null);
            var projectPath = databaseProject.ProjectRootFolder.FullName;

            // Collects the programmable-object scripts and the new migration that will be marked
            // as imported, starting from the project's last migration version.
            MarkAsDeployedChangeScripts.Builder markAsDeployedScripts = MarkAsDeployedChangeScripts.CreateBuilder()
                                                        .SetLastMigrationVersion(databaseProject.Scripts.LastMigrationVersion);

            // GetValueOrDefault treats an unset setting as false, so programmable objects are
            // synced only when the setting is explicitly true.
            if (databaseProject.Settings.DeployChangesForProgrammableObjects.GetValueOrDefault())
            {
                // modifiedFiles is overwritten by this out argument. New and modified files are
                // then loaded from disk as deploy-changes migrations, to be marked as imported.
                SyncProgrammableObjects(databaseProject, pendingChanges, databaseProject.SandboxDatabaseProperties, out IList<FileInfo> newFilesPo, out modifiedFiles, out IList<FileInfo> unsupportedFilesPo);
                var projectFileSystemInfoPo = new ProjectFileSystemInfo(projectPath, databaseProject.Settings);
                markAsDeployedScripts.SetProgrammableObjects(
                    newFilesPo.Union(modifiedFiles)
                    .Select(x => _deployChangesMigrationLoader.LoadMigrationFromDisk(x.FullName, projectFileSystemInfoPo))
                );
                // Unsupported files are returned as new files but are not marked as imported,
                // because only newFilesPo and modifiedFiles feed SetProgrammableObjects.
                newFiles = newFilesPo.Concat(unsupportedFilesPo).ToList();
            }


            // Returns null, and sets a null path, when nothing is selected and no data needs
            // syncing.
            var migrationToImport = GenerateImportMigration(databaseProject, databaseProject.SandboxVsShadow, changes, out generatedMigrationFilePath);

            if (migrationToImport != null)
            {
                markAsDeployedScripts.SetMigration(migrationToImport);
                // newFiles is always a List at this point (either the initial list or the ToList
                // result), so Add succeeds.
                newFiles.Add(migrationToImport.MigrationFile);
            }

            var scriptsToMarkAsImported = markAsDeployedScripts.Build();

            // If neither a migration nor any programmable object was collected, no script is run
            // against the sandbox.
            if (!scriptsToMarkAsImported.Migrations.Any() && !scriptsToMarkAsImported.ProgrammableObjects.Any())
                return;

            // Records the collected scripts as imported in the sandbox database that the
            // differences came from.
            _markAsDeployedService.MarkAsImported(databaseProject.SandboxDatabaseProperties, scriptsToMarkAsImported, projectPath, databaseProject.Settings);
        }

        /// <summary>
        /// Creates a new migration file from the selected differences and loads it from the
        /// baseline folder path chosen by the saving strategy. It then adds the migration to
        /// databaseProject.Scripts and returns it along with its file path. When there is nothing
        /// to script, it returns null and sets a null path.
        /// </summary>
        public DeployOnceMigration GenerateImportMigration(IDatabaseProject databaseProject, IDatabaseDifferences differences, IReadOnlyCollection<IPendingChange> includedChanges, out string generatedMigrationFilePath)
        {
            var differencesSelected = differences.Any(diff => diff.Selected);

            var dataDifferences = databaseProject.SandboxVsShadowData;
            var dataDifferencesExist = databaseProject.DidDataCompare
                && dataDifferences != null
                && dataDifferences.TableDifferences.Any(x => x.NeedsSynchronization);

            if (!differencesSelected && !dataDifferencesExist)
            {
                generatedMigrationFilePath = null;
                return null;
            }

            //If any of the selected diffs cannot be applied in a transaction, then none of them can...
            var anyUneligibleForTransactions = differences.Any(diff => diff.Selected && !diff.PermitsTransaction());
            // For example, if one selected difference does not permit a transaction, the mode is
            // Custom whatever the project's DefaultTransactionHandlingMode says.
            var transactionHandlingMode = anyUneligibleForTransactions ? TransactionHandlingMode.Custom : databaseProject.Settings.DefaultTransactionHandlingMode;

            var projectFileSystemInfo = new ProjectFileSystemInfo(databaseProject.ProjectRootFolder.FullName, databaseProject.Settings);
            var compareSql = GenerateSyncSql(databaseProject, includedChanges, differences, differencesSelected, dataDifferencesExist, anyUneligibleForTransactions);

            var migrationFilePath = _migrationGenerator.GenerateNewMigration(compareSql, transactionHandlingMode, projectFileSystemInfo);
            var folderPath = _migrationSavingStrategyFactory.GetStrategy(databaseProject.Settings)
                                                            .GetBaselineFolderPath(projectFileSystemInfo);
            var migration = _migrationLoader.LoadMigrationFromDisk(migrationFilePath, projectFileSystemInfo, folderPath);

            // Rebuilds the project's script set with the new migration and assigns it back, so the
            // project now includes that migration.
            databaseProject.Scripts = databaseProject.Scripts.ToBuilder().SetMigration(migration).Build();

            generatedMigrationFilePath = migrationFilePath;
            return migration;
        }

        /// <summary>
        /// Writes deploy-changes files for programmable objects into the project and returns the
        /// new, modified and unsupported files. If pendingChanges has items but none qualify, the
        /// sync is skipped and all three lists stay empty. If pendingChanges is null or empty, the
        /// sync still runs, with a null change list.
        /// </summary>
        public void SyncProgrammableObjects(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> pendingChanges, DatabaseConnectionInfo targetConnProperties, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, out IList<FileInfo> newUnsupportedFiles)
        {
            newFiles = new List<FileInfo>();
            modifiedFiles = new List<FileInfo>();
            newUnsupportedFiles = new List<FileInfo>();

            var skipDeployChangesSync = false;
            List<IPendingChange> objectChanges = null;
            if (pendingChanges != null && pendingChanges.Any())
            {
                // A change qualifies if it is under deploy-changes control and is not the
                // migration-log schema. It must also be selected, or else be unselectable while
                // the initial import is not yet done. For example, before the first import an
                // unselectable, unselected change is included; once the flag is set further down,
                // it is not.
                objectChanges = pendingChanges.Where(s => s.IsObjectUnderDeployChangesControl &&
                    (s.Selected ||
                    (!databaseProject.Settings.DeployChangesInitialImportDone && !s.IsSelectable)) &&
                    !(s.ObjectType == "Schema" && s.ObjectName.Equals(databaseProject.Settings.MigrationLogSchemaName, StringComparison.InvariantCultureIgnoreCase))
                    ).ToList();
                skipDeployChangesSync = objectChanges.Count == 0;
            }

            if (!skipDeployChangesSync)
            {
                _databaseProjectSynchronization.SyncDatabaseWithProject(
                    databaseProject,
                    ProjectSyncType.DeployChanges,
                    objectChanges,
                    targetConnProperties,
                    out  newFiles, out modifiedFiles);

                // Every .sql file found in any subfolder of the unsupported directory is returned
                // and has the unsupported message prepended.
                if (databaseProject.DeployChangesUnsupportedDirectory.Exists)
                {
                    newUnsupportedFiles = databaseProject.DeployChangesUnsupportedDirectory.GetFiles("*.sql", System.IO.SearchOption.AllDirectories);
                    AddUnsupportedMessageToFiles(newUnsupportedFiles);
                }

                // Once the first sync has run, later syncs include only selected changes.
                if (!databaseProject.Settings.DeployChangesInitialImportDone)
                    databaseProject.Settings.DeployChangesInitialImportDone = true;
            }

            //default order only if none was saved in the settings
            if (!databaseProject.Settings.DeployChangesExecutionOrder.Any())
            {
                // The order is computed from the files in DeployChangesDirectory and converted to
                // migration references before being stored in the settings.
                var defaultOrder = _projectComparisonService.GetProgrammableObjectDeploymentOrder(databaseProject, databaseProject.DeployChangesDirectory, true);
                databaseProject.Settings.SetMigrationOrderFromIdList(_projectModelImporter.ConvertFileListToMigrRefs(databaseProject, defaultOrder));
            }
        }

        /// <summary>
        /// Reads the whole file and rewrites it with the text in front. Encoding.UTF8 writes a byte
        /// order mark, so the file ends up as UTF-8 with BOM whatever its original encoding.
        /// </summary>
        private static void PrependTextToFile(string filePath, string textToPrepend)
        {
            var file = File.ReadAllText(filePath);
            var sb = new StringBuilder(file);
            sb.Insert(0, textToPrepend);
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Any deploy type other than None means the shadow database must be refreshed before SQL
        /// can be generated from its differences.
        /// </summary>
        private void ThrowErrorIfRefreshNeeded(IDatabaseProject databaseProject, IEnumerable<IMigration> baselineToValidate)
        {
            var deployType = _shadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, baselineToValidate);
            if (deployType != DeployType.None)
            {
                throw new RefreshNeededException();
            }
        }

        /// <summary>
        /// Concatenates the schema SQL and then the data SQL. If both flags are false, it returns
        /// an empty string.
        /// </summary>
        private string GenerateSyncSql(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> includedChanges, IDatabaseDifferences differences, bool performSchemaSync, bool performDataSync, bool transactionsForbidden)
        {
            var changeScript = new StringBuilder();

            if (performSchemaSync)
            {
                var comparison = ComparisonFactory.CreateComparison();
                var compareOptions = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject, includedChanges);


                // When transactions are forbidden, object existence checks are turned on and the
                // full-text message is placed first, followed by two blank lines.
                if (transactionsForbidden)
                {
                    CompareOptionsHelpers.SetOption(ref compareOptions, ComparisonOptions.ObjectExistenceChecks, true);
                    changeScript.Append(Resources.SqlMigrationHasFullTextMessage)
                        .Append(NewLine)
                        .Append(NewLine);
                }

                comparison.BuildFromDifferences(differences, compareOptions, createCategories: true);

                CompareMessageLogger.LogCompareMessages(comparison);
                // The execution block's stream is read through the remover, which drops the
                // context-reset header before the text is appended.
                changeScript.Append(_contextResetHeaderRemover.ReadStreamWithoutContextReset(() => comparison.ExecutionBlock.GetStream()));
            }

            if (performDataSync)
            {
                // Only selected data changes that have an action (not None) are scripted.
                var selectedChanges = includedChanges
                    .Where(c => c.Selected && c is PendingDataChange && c.Action != ChangeAction.None);

                // Only the filtered data changes are passed in, together with performSchemaSync
                // and the project's data comparison result.
                var dataMigrationSql = _staticDataSynchronizer.GenerateDataSyncSql(
                    databaseProject.SandboxVsShadowData,
                    databaseProject.SqlDsp,
                    performSchemaSync,
                    selectedChanges);

                changeScript.Append(dataMigrationSql);
            }

            return changeScript.ToString();
        }

        /// <summary>
        /// Changes files on disk. Each file gets the unsupported message and two line breaks added
        /// at its start.
        /// </summary>
        private static void AddUnsupportedMessageToFiles(IList<FileInfo> unsupportedFiles)
        {
            foreach (var unsupportedFile in unsupportedFiles)
            {
                PrependTextToFile(unsupportedFile.FullName, Resources.SqlProgrammableObjectUnsupportedMessage + Environment.NewLine + Environment.NewLine);
            }
        }
    }
}

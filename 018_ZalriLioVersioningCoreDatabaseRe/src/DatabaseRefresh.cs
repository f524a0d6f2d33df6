/*
 * Computes pending changes between a sandbox database and a shadow database built from the
 * project's migrations, and can also compare static data and refresh offline schema model files.
 * Refresh checks the connection settings, records the last object modification date and finds the
 * baseline, then rebuilds the shadow database. Next it starts up to two worker threads: one for
 * the offline schema sync and one for the data compare. Meanwhile the main thread reads both
 * schemas and builds the schema change list. It joins each thread only when its result is needed
 * and rethrows any captured failure as DatabaseRefreshException, then merges, sorts and
 * auto-selects the changes. The threads share results through captured locals and project
 * properties, and the finally block aborts any thread still running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectFilesystem;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using DifferencesFactory = ReadyRoll.Comparison.Facade.ComparisonFactory;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IDatabaseRefresh
    {
        /// <summary>
        /// Returns the pending schema changes, plus data changes when requested. newFiles and
        /// modifiedFiles are filled only when the offline schema model sync runs.
        /// </summary>
        IReadOnlyCollection<IPendingChange> Refresh(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> inputPendingChanges, bool doDataCompare, CancellationToken cancellationToken, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, string sourceDatabaseName, FileInfo sourceSnap);
    }

    public class DatabaseRefresh : IDatabaseRefresh
    {
        private readonly IBaselineStatusProvider _baselineStatusProvider;
        private readonly IDatabaseProjectSynchronization _databaseProjectSynchronization;
        private readonly ILogger _logger;
        private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
        private readonly ISqlCmdLoggingStrategy _sqlCmdLoggingStrategy;
        private readonly IConnectionStringParser _connectionStringParser;
        private readonly IShadowDeploymentService _shadowDeploymentService;

        public DatabaseRefresh(IDatabaseProjectSynchronization databaseProjectSynchronization, IShadowDeploymentService shadowDeploymentService, IBaselineStatusProvider baselineStatusProvider, ILogger logger, IMigrationTableInfoRetriever migrationTableInfoRetriever, ISqlCmdLoggingStrategy sqlCmdLoggingStrategy, IConnectionStringParser connectionStringParser)
        {
            _databaseProjectSynchronization = databaseProjectSynchronization;
            _shadowDeploymentService = shadowDeploymentService;
            _baselineStatusProvider = baselineStatusProvider;
            _logger = logger;
            _migrationTableInfoRetriever = migrationTableInfoRetriever;
            _sqlCmdLoggingStrategy = sqlCmdLoggingStrategy;
            _connectionStringParser = connectionStringParser;
        }

        /// <summary>
        /// When sourceSnap is null, the sandbox schema is read live. Otherwise it is loaded from
        /// that snapshot file. The data compare always connects live.
        /// </summary>
        public IReadOnlyCollection<IPendingChange> Refresh(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> inputPendingChanges, bool doDataCompare, CancellationToken cancellationToken, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, string sourceDatabaseName = "", FileInfo sourceSnap = null)
        {
            // These start as empty lists and are replaced only at the end of a successful offline
            // schema sync.
            newFiles = new List<FileInfo>();
            modifiedFiles = new List<FileInfo>();

            // Fails before any logging, database reads or shadow deployment.
            ThrowIfSandboxOrShadowNotSet(databaseProject);

            _logger.Info("    " + ProgressStage.EnsuringShadowDatabaseUpdated.GetDescription());
            _logger.Info("        Checking last object modified date...");

            // Retrieve the updated date from the migrations table. This is used to determine whether or not we should perform a comparion with the OSM or not.
            // This is done before any changes are made to the database.
            databaseProject.LastObjectModification = _migrationTableInfoRetriever.GetLastObjectModifiedDate(databaseProject.SandboxDatabaseProperties);

            _logger.Info("        Getting the database high-water mark...");

            // Determine if the user has a local baseline
            var baselineSource = _baselineStatusProvider.GetBaselineForTargetDatabase(databaseProject.Scripts, databaseProject,
                databaseProject.SandboxDatabaseProperties,
                out var databaseBaselineMigrations, out var localBaselineMigrations);

            // Unknown is treated as the database not existing, and nothing has been deployed yet
            // at this point.
            if (baselineSource == BaselineSource.Unknown)
            {
                throw new DatabaseDoesNotExistException("Pending changes cannot be viewed because the database doesn't exist yet. Please deploy the project and try again.");
            }

            // The shadow must be rebuilt before its catalog is read below, otherwise the
            // comparison would be against a stale shadow.
            DeployShadowDatabase(databaseProject, cancellationToken, databaseBaselineMigrations);

            databaseProject.BaselineMigrations = databaseBaselineMigrations;

            _logger.Info("    " + ProgressStage.ComparingSandboxToShadow.GetDescription());

            _logger.Info("        Starting comparison...");

            Thread offlineSchemaThread = null;
            Thread dataThread = null;
            try
            {
                IList<FileInfo> newOsmFiles = new List<FileInfo>();
                IList<FileInfo> modifiedOsmFiles = new List<FileInfo>();
                // Code on the worker threads records failures here instead of throwing. The main
                // thread checks these only after Join, so reads never race with the writes.
                Exception offlineSchemaThreadException = null;
                Exception dataThreadException = null;

                var devDbConnectionInstructions = ConnectionPropertiesFactory.CreateLiveConnectionInstructions(databaseProject.SandboxDatabaseProperties.ConnectionString, sourceDatabaseName);
                var shadowDbConnectionInstructions = ConnectionPropertiesFactory.CreateLiveConnectionInstructions(databaseProject.ShadowDatabaseProperties.ConnectionString);

                // Reset before the data thread starts; only PerformDataComparison sets it again.
                databaseProject.DidDataCompare = false;
                
                // One options object, built only from pending changes not excluded by regex, is
                // shared by the schema compare, the data compare and change generation.
                var options = CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject, inputPendingChanges.Where(x => !x.IsExcludedByRegex));

                if (ShouldSyncOfflineSchema(databaseProject, baselineSource))
                {
                    // The lambda writes the captured locals newOsmFiles, modifiedOsmFiles and
                    // offlineSchemaThreadException, which the main thread reads after Join.
                    offlineSchemaThread = new Thread(() =>
                    {
                        SyncOfflineSchemaWithProject(databaseProject, out newOsmFiles, out modifiedOsmFiles, out offlineSchemaThreadException);
                    });

                    offlineSchemaThread.Start();
                }

                if (ShouldPerformDataCompare(databaseProject, doDataCompare))
                {
                    // The sandbox connection is the data compare's source and the shadow is its
                    // target.
                    dataThread = new Thread(() => PerformDataComparison(
                        databaseProject, options, 
                        devDbConnectionInstructions, 
                        shadowDbConnectionInstructions,
                        out dataThreadException));

                    dataThread.Start();
                }

                IDatabase devDbDatabase = DifferencesFactory.CreateDatabase();
                IDatabase shadowDbDatabase = DifferencesFactory.CreateDatabase();

                _logger.Info("        Reading Sandbox system catalog...");
                if (sourceSnap == null)
                {
                    devDbDatabase.RegisterForSchemaComparison(devDbConnectionInstructions, options);
                }
                else
                {
                    devDbDatabase.LoadFromDisk(sourceSnap.FullName);
                }

                _logger.Info("        Reading Shadow system catalog...");
                shadowDbDatabase.RegisterForSchemaComparison(shadowDbConnectionInstructions, options);

                // The differences are stored on the project because later steps read them from
                // there.
                databaseProject.SandboxVsShadow = devDbDatabase.CompareWith(shadowDbDatabase, options, databaseProject.Settings);

                // Every difference is selected only while the comparison is built, so all of them
                // are included.
                foreach (var difference in databaseProject.SandboxVsShadow)
                {
                    difference.Selected = true;
                }
                var comparison = DifferencesFactory.CreateComparison();
                comparison.BuildFromDifferences(databaseProject.SandboxVsShadow, options, true);
                // The selection is then cleared, so no difference stays selected after the build.
                foreach (var difference in databaseProject.SandboxVsShadow)
                {
                    difference.Selected = false;
                }

                // Materialised because the list is passed on as IReadOnlyCollection to data change
                // generation and then concatenated.
                var pendingSchemaChanges = GeneratePendingSchemaChanges(databaseProject, options, comparison).ToList();
                IEnumerable<IPendingChange> pendingDataChanges = new List<IPendingChange>();

                if (ShouldPerformDataCompare(databaseProject, doDataCompare))
                {
                    _logger.Info("        Comparing data...");
                    // Must complete before GeneratePendingDataChanges reads SandboxVsShadowData.
                    dataThread?.Join();
                    if (dataThreadException != null)
                    {
                        throw new DatabaseRefreshException(string.Format("Could not compare static data: {0}.", dataThreadException.Message), dataThreadException);
                    }

                    // Data changes are generated against the schema change list just built.
                    pendingDataChanges = GeneratePendingDataChanges(databaseProject, pendingSchemaChanges);
                }

                var pendingChanges = pendingSchemaChanges.Concat(pendingDataChanges).ToList();

                _logger.Info("        Sorting results...");
                PendingChangesSelectionHelpers.SortPendingChanges(pendingChanges);

                _logger.Info("        Selecting objects...");
                // Regex-excluded changes stay in the returned list but are never auto-selected.
                PendingChangesSelectionHelpers.AutoSelectPendingChanges(pendingChanges.Where(x => !x.IsExcludedByRegex).ToList());

                if (ShouldSyncOfflineSchema(databaseProject, baselineSource))
                {
                    _logger.Info("        Synchronizing offline schema model...");

                    // This join comes after all schema and data work, so the file sync overlaps
                    // the comparison for as long as possible.
                    offlineSchemaThread?.Join();
                    if (offlineSchemaThreadException != null)
                    {
                        throw new DatabaseRefreshException(string.Format("Could not synchronize Offline Schema Model: {0}.", offlineSchemaThreadException.Message), offlineSchemaThreadException);
                    }

                    // The worker's lists replace the empty defaults only when the sync finished
                    // without a recorded exception.
                    newFiles = newOsmFiles;
                    modifiedFiles = modifiedOsmFiles;
                }

                _logger.Info("        Finalizing comparison...");

                return pendingChanges;
            }
            catch (OperationCanceledException)
            {
                // Cancellation, thread aborts and already wrapped refresh errors pass through
                // unchanged.
                throw;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (DatabaseRefreshException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Every other exception is wrapped with its message, its inner exception's message
                // and stack, and its own stack.
                var innerMessage = e.InnerException != null ? $"Inner: {e.InnerException.Message}, Inner Stack: {e.InnerException.StackTrace}" : string.Empty;
                throw new DatabaseRefreshException($"Error during compare. {e.Message} {innerMessage}, Stack: {e.StackTrace}", e);
            }
            finally
            {
                // Runs on every path. After a successful join there is nothing left to stop. On
                // failure, any thread still running is stopped so it does not outlive the call.
                Abort(dataThread);
                Abort(offlineSchemaThread);
            }
        }

        /// <summary>
        /// Runs only when the setting is on and the baseline source is Tip.
        /// </summary>
        private static bool ShouldSyncOfflineSchema(IDatabaseProject databaseProject, BaselineSource baselineSource)
        {
            return databaseProject.Settings.SyncToOfflineSchemaModel && baselineSource == BaselineSource.Tip;
        }

        /// <summary>
        /// Example: doDataCompare true with an empty IncludeObjectsInDataSync gives false, so no
        /// data thread is started and no data changes are produced.
        /// </summary>
        private static bool ShouldPerformDataCompare(IDatabaseProject databaseProject, bool doDataCompare)
        {
            return doDataCompare && databaseProject.Settings.IncludeObjectsInDataSync.Count > 0;
        }

        /// <summary>
        /// Accepts null for a thread that was never started.
        /// </summary>
        private static void Abort(Thread thread)
        {
            try
            {
                thread?.Abort();
            }
            catch (ThreadStateException)
            {
                /* If the thread already finished we will get a ThreadStateException */
            }
        }

        private IEnumerable<IPendingChange> GeneratePendingSchemaChanges(IDatabaseProject databaseProject, IComparisonOptions options, IComparison comparison)
        {
            // The user's exclusion patterns are extended with a fixed pattern that matches
            // function names such as [cdc].[fn_cdc_get_all_changes_x].
            var excludedObjectList = ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(databaseProject.Settings.ExcludeObjectsFromImport);
            excludedObjectList.Add(new DatabaseObjectRegexItem("Function", new System.Text.RegularExpressions.Regex(@"\[cdc\]\.\[fn_cdc_(.*?)\]")));

            _logger.Info("        Populating schema change list...");
            var pendingSchemaChangesFromDifferences = PendingSchemaChangesGenerator.PopulatePendingChangesWithNonEqualDifferences(databaseProject.SandboxVsShadow, options, comparison, databaseProject.Settings, excludedObjectList);
            var equalDifferences = PendingSchemaChangesGenerator.PopulatePendingChangesWithEqualDifferences(databaseProject.SandboxVsShadow, options, databaseProject.Settings, excludedObjectList);
            // Changes built from non-equal differences come first, then those built from equal
            // differences.
            return pendingSchemaChangesFromDifferences.Concat(equalDifferences);
        }

        private IEnumerable<IPendingChange> GeneratePendingDataChanges(IDatabaseProject databaseProject, IReadOnlyCollection<IPendingChange> pendingSchemaChanges)
        {
            _logger.Info("        Populating data changes...");
            // The data comparison is read from the project's SandboxVsShadowData, set by the data
            // thread.
            var pendingDataChangesFromDifferences = PendingDataChangesGenerator.GeneratePendingDataList(pendingSchemaChanges, databaseProject.SandboxVsShadowData, databaseProject.Settings, databaseProject.SandboxDatabaseProperties.ConnectionString);

            _logger.Info("        Populating data list...");

            var pendingChangesFromEqualData = PendingDataChangesGenerator.GeneratePendingDataListIdentical(pendingSchemaChanges, databaseProject.SandboxVsShadowData, databaseProject.Settings, databaseProject.SandboxDatabaseProperties.ConnectionString);

            return pendingDataChangesFromDifferences.Concat(pendingChangesFromEqualData);
        }

        private void ThrowIfSandboxOrShadowNotSet(IDatabaseProject databaseProject)
        {
            // Both databases are required, because every later step reads or connects to both of
            // them.
            if (databaseProject.SandboxDatabaseProperties == null || databaseProject.ShadowDatabaseProperties == null)
            {
                throw new VersioningEngineException("Cannot perform comparison: Sandbox vs Shadow compare requested, however Shadow and/or Sandbox connection properties have not been provided.");
            }
        }

        /// <summary>
        /// Only DeploymentException is rewrapped, with a message naming the shadow server and
        /// database. It is logged and then thrown. Other exceptions pass through as they are.
        /// </summary>
        private void DeployShadowDatabase(IDatabaseProject databaseProject, CancellationToken cancellationToken, IEnumerable<IMigration> baselineMigrations)
        {
            _logger.Info("        Checking the Shadow DB...");
            try
            {
                _shadowDeploymentService.DeployShadowDatabase(databaseProject, cancellationToken,
                    _sqlCmdLoggingStrategy, baselineMigrations);
            }
            catch (DeploymentException ex)
            {
                var connectionStringInfo = _connectionStringParser.ParseConnectionString(databaseProject.ShadowDatabaseProperties.ConnectionString);

                // The name is trimmed for display; see DatabaseStringHelpers for the length rule.
                var shadowServerAndDbFormatted = DatabaseStringHelpers.FormatDbServerAndName(
                    connectionStringInfo.DatabaseServer,
                    connectionStringInfo.DatabaseName,
                    true);

                var exception = new DeploymentException(
                    string.Format("An error occurred while attempting to (re)build the Shadow database {0}. {1}",
                        shadowServerAndDbFormatted, ex.Message),
                    ex.FullMessage, ex.Errors);

                _logger.Error(exception.FullMessage);
                throw exception;
            }
        }

        /// <summary>
        /// Runs on the offline schema thread. The out values are set first, so they are assigned
        /// even if the sync fails. After an abort or a failure, the file lists stay null.
        /// </summary>
        private void SyncOfflineSchemaWithProject(IDatabaseProject databaseProject, out IList<FileInfo> newFiles, out IList<FileInfo> modifiedFiles, out Exception offlineSchemaThreadException)
        {
            offlineSchemaThreadException = null;
            newFiles = null;
            modifiedFiles = null;
            
            try
            {
                // No pending changes are passed, and the shadow database is the sync source, so
                // the model files reflect the shadow.
                _databaseProjectSynchronization.SyncDatabaseWithProject(databaseProject, ProjectSyncType.OfflineSchemaModel, null,  databaseProject.ShadowDatabaseProperties, out newFiles, out modifiedFiles );
            }
            catch (ThreadAbortException)
            {
                // Swallow this exception.
            }
            catch (Exception exception)
            {
                offlineSchemaThreadException = exception;
            }
        }

        /// <summary>
        /// Runs on the data thread. Results go to SandboxVsShadowData and DidDataCompare on the
        /// project, and failures go to dataThreadException.
        /// </summary>
        private void PerformDataComparison(IDatabaseProject databaseProject, IComparisonOptions options, ILiveConnectionInstructions sourceDbConnectionInstructions, ILiveConnectionInstructions targetDbConnectionInstructions, out Exception dataThreadException)
        {
            dataThreadException = null;

            try
            {
                IDatabase sourceDbDatabase = DifferencesFactory.CreateDatabase();
                sourceDbDatabase.RegisterForDataComparison(sourceDbConnectionInstructions, options);

                IDatabase targetDbDatabase = DifferencesFactory.CreateDatabase();
                targetDbDatabase.RegisterForDataComparison(targetDbConnectionInstructions, options);

                var tableMappings = DifferencesFactory.CreateTableMappings();
                // Table mappings use data-compare options built from the project settings, not the
                // schema options passed in.
                tableMappings.Options = CompareOptionsProvider.ConfigureDataCompare(databaseProject.Settings);
                tableMappings.CreateMappings(sourceDbDatabase.Tables, targetDbDatabase.Tables);

                // Written to the project, so each project keeps its own comparison.
                databaseProject.SandboxVsShadowData = ComparisonFactory.CreateDataComparison();
                databaseProject.SandboxVsShadowData.Options = tableMappings.Options;
                // DidDataCompare takes the result the comparer returns.
                databaseProject.DidDataCompare = StaticData.StaticDataComparer.Compare(databaseProject.SandboxVsShadowData, sourceDbDatabase, targetDbDatabase, tableMappings, databaseProject.Settings, _logger);
            }
            catch (ThreadAbortException) // cancelled
            {
                // Swallow this exception.
            }
            catch (Exception exception)
            {
                dataThreadException = exception;
            }
        }
    }
}

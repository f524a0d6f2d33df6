/*
 * Builds SQL from the differences between a project's shadow and sandbox databases to revert the
 * chosen pending changes, and can run it on the sandbox. Both public methods first require that
 * the shadow needs no deployment, then call GenerateRevertScript. That method compares shadow with
 * sandbox schema, keeps selected only the differences matching selected non-data pending changes,
 * and may compare static data. It then joins the schema and data sync SQL and validates the
 * result. GenerateRevertSql returns that text, while Revert wraps it with the revert script
 * generator and runs it through the SqlCmd executor.
 */
using Autofac;
using System.Threading;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.DatabaseRefresh;
using ZalriLio.Versioning.Core.PendingChanges;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.SqlCompare;
using ZalriLio.Versioning.Core.StaticData;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectSqlCompare;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.InternalScripts;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.SqlCompare;
using ReadyRoll.Comparison;
using ReadyRoll.Comparison.Facade;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalriLio.Versioning.Core.Infrastructure.Logging;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.DatabaseRevert
{
    internal sealed class DatabaseRevert : IDatabaseRevert
    {
        private readonly IScriptGenerationInfoFactory _scriptGenerationInfoFactory;
        private readonly IDatabaseConnectionStrategyFactory _databaseConnectionStrategyFactory;
        private readonly IAdHocScriptValidator _scriptValidator;
        private readonly IRevertScriptGenerator _revertScriptGenerator;
        private readonly IShadowDeployTypeProvider _shadowDeployTypeProvider;
        private readonly ISqlCmdExecutor _sqlCmdExecutor;
        private readonly IStaticDataSynchronizer _staticDataSynchronizer;
        private readonly ISqlCmdLoggingStrategy _sqlCmdLoggingStrategy;
        private readonly IContextResetHeaderRemover _contextResetHeaderRemover;

        public DatabaseRevert(
            ISqlCmdExecutor sqlCmdExecutor,
            IAdHocScriptValidator scriptValidator,
            IRevertScriptGenerator revertScriptGenerator,
            IStaticDataSynchronizer staticDataSynchronizer,
            IShadowDeployTypeProvider shadowDeployTypeProvider,
            IScriptGenerationInfoFactory scriptGenerationInfoFactory,
            IDatabaseConnectionStrategyFactory databaseConnectionStrategyFactory,
            ISqlCmdLoggingStrategy sqlCmdLoggingStrategy,
            IContextResetHeaderRemover contextResetHeaderRemover)
        {
            _sqlCmdExecutor = sqlCmdExecutor;
            _scriptValidator = scriptValidator;
            _revertScriptGenerator = revertScriptGenerator;
            _staticDataSynchronizer = staticDataSynchronizer;
            _shadowDeployTypeProvider = shadowDeployTypeProvider;
            _scriptGenerationInfoFactory = scriptGenerationInfoFactory;
            _databaseConnectionStrategyFactory = databaseConnectionStrategyFactory;
            _sqlCmdLoggingStrategy = sqlCmdLoggingStrategy;
            _contextResetHeaderRemover = contextResetHeaderRemover;
        }

        /// <summary>
        /// Runs the same shadow check and script generation as Revert, but returns the validated
        /// SQL without wrapping or executing it.
        /// </summary>
        public string GenerateRevertSql(IDatabaseProject databaseProject, IEnumerable<IPendingChange> inputPendingChanges)
        {
            VerifyIfRefreshNeeded(databaseProject);

            return GenerateRevertScript(databaseProject, inputPendingChanges);
        }

        /// <summary>
        /// The cancellation token reaches only the SqlCmd execution at the end; the refresh check,
        /// comparison and script generation are not cancellable here.
        /// </summary>
        public void Revert(IDatabaseProject databaseProject, IEnumerable<IPendingChange> inputPendingChanges, CancellationToken cancellationToken)
        {
            VerifyIfRefreshNeeded(databaseProject);

            string revertScriptSql = GenerateRevertScript(databaseProject, inputPendingChanges);

            DatabaseConnectionInfo sandboxDatabaseProperties = databaseProject.SandboxDatabaseProperties;
            string projectRootDirectory = databaseProject.ProjectRootFolder.FullName;

            // Generate script to get revert SQL executed
            IDatabaseConnectionStrategy connectionStrategy = _databaseConnectionStrategyFactory.CreateExistent(sandboxDatabaseProperties);
            // The raw revert SQL is bundled with the project's scripts, root folder and settings
            // so the revert script generator can wrap it.
            RevertScriptGenerationInfo revertScriptGenerationInfo = _scriptGenerationInfoFactory.GetRevertScriptGenerationInfo(connectionStrategy, databaseProject.Scripts, revertScriptSql, projectRootDirectory, databaseProject.Settings);
            using (StringWriter writer = new StringWriter())
            {
                Log.Debug("Generating revert Script to execute");
                // Azure connections get their own form from GenerateScriptForAzure and every other
                // connection uses GenerateScript; both write into the same StringWriter.
                if (connectionStrategy.IsAzure)
                {
                    _revertScriptGenerator.GenerateScriptForAzure(writer, revertScriptGenerationInfo);
                }
                else
                {
                    _revertScriptGenerator.GenerateScript(writer, revertScriptGenerationInfo);
                }
                Log.Debug("Done.");

                // Execution stays inside the using block because the wrapped script exists only in
                // the writer; it runs against the sandbox connection with the project root folder
                // and the injected logging strategy.
                _sqlCmdExecutor.ExecuteSqlCmdScript(sandboxDatabaseProperties, databaseProject.ProjectRootFolder.FullName, writer.ToString(), cancellationToken, _sqlCmdLoggingStrategy);
            }
        }

        /// <summary>
        /// Both public methods call this before any comparison, so no script is built from a shadow
        /// that still needs deploying.
        /// </summary>
        private void VerifyIfRefreshNeeded(IDatabaseProject databaseProject)
        {
            DeployType deployType = _shadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, databaseProject.BaselineMigrations);
            // Only an up-to-date shadow, which needs no deployment, is accepted as the reference
            // for a revert; any other deploy type throws RefreshNeededException.
            if (deployType != DeployType.None)
            {
                throw new RefreshNeededException();
            }
        }

        private string GenerateRevertScript(IDatabaseProject databaseProject, IEnumerable<IPendingChange> inputPendingChanges)
        {
            DatabaseConnectionInfo sandboxDatabaseProperties = databaseProject.SandboxDatabaseProperties;

            // Filter off pending changes already excluded by regex filters at the start of the revert
            List<IPendingChange> pendingChanges = (from x in inputPendingChanges
                                                   where !x.IsExcludedByRegex
                                                   select x).ToList();

            // These options, built from the project and the filtered pending changes, drive schema
            // registration, the comparison and the comparison build below.
            IComparisonOptions comparisonOptions =
                CompareOptionsProvider.CreateCompareOptionsForProject(databaseProject, pendingChanges);

            ILiveConnectionInstructions sandboxLiveInstructions =
                ConnectionPropertiesFactory.CreateLiveConnectionInstructions(sandboxDatabaseProperties.ConnectionString, string.Empty);

            ILiveConnectionInstructions shadowLiveInstructions =
                ConnectionPropertiesFactory.CreateLiveConnectionInstructions(databaseProject.ShadowDatabaseProperties.ConnectionString, null);

            // Both comparison databases are disposed when this block ends, so the table mappings,
            // data comparison and script text are all produced inside it.
            using (IDatabase comparisonShadow = ComparisonFactory.CreateDatabase())
            using (IDatabase comparisonSandbox = ComparisonFactory.CreateDatabase())
            {
                comparisonShadow.RegisterForSchemaComparison(shadowLiveInstructions, comparisonOptions);
                comparisonSandbox.RegisterForSchemaComparison(sandboxLiveInstructions, comparisonOptions);

                IDatabaseDifferences differences = comparisonShadow.CompareWith(comparisonSandbox, comparisonOptions, databaseProject.Settings);

                // While the sandbox is represented correctly, the pending changes list needs updating in-line with the current differences list (this is ugly)
                if (differences.Any())
                {
                    // Every difference is deselected first, so only those matching a selected
                    // pending change end up selected; without this pass, differences left selected
                    // by the comparison would be included too. Example: three differences and one
                    // selected table change leave one selected difference.
                    foreach (IDatabaseDifference difference in differences)
                    {
                        difference.Selected = false;
                    }
                    // Changes with ObjectType "Data" are skipped here because static data goes
                    // through the separate data comparison below.
                    foreach (IPendingChange pendingChange in
                        pendingChanges.Where(pendingChange => pendingChange.Selected && pendingChange.ObjectType != "Data"))
                    {
                        differences.FindMatchingObject(pendingChange).Selected = true;
                    }
                }

                ITableMappings tableMappings = ComparisonFactory.CreateTableMappings();
                tableMappings.Options = CompareOptionsProvider.ConfigureDataCompare(databaseProject.Settings);
                // Shadow tables are mapped to sandbox tables, and the data comparison takes the
                // same options as the mappings, so both use one data compare configuration.
                tableMappings.CreateMappings(comparisonShadow.Tables, comparisonSandbox.Tables);
                IDataComparison dataComparison = ComparisonFactory.CreateDataComparison();
                dataComparison.Options = tableMappings.Options;

                // Data sync is considered only when the project ran a data compare and some
                // selected pending change has ObjectType "Data"; otherwise the static data compare
                // never runs and the flag is false. Example: DidDataCompare true with no selected
                // data change gives false.
                bool performDataSync = databaseProject.DidDataCompare && pendingChanges.Any(x => x.Selected && x.ObjectType == "Data")
                                           ? StaticDataComparer.Compare(dataComparison, comparisonShadow, comparisonSandbox, tableMappings,
                                                                        databaseProject.Settings, new NullLogger())
                                           : false;

                IComparison comparison = ComparisonFactory.CreateComparison();
                // Built after the selection pass, so the differences it receives already carry the
                // adjusted Selected flags.
                comparison.BuildFromDifferences(differences, comparisonOptions, true);

                var excludedRegexObjectItemList = ExcludedDatabaseObjectRegexProvider.GetRegexObjectListFromStringList(databaseProject.Settings.ExcludeObjectsFromImport);
                PendingSchemaChangesGenerator.PopulatePendingChangesWithNonEqualDifferences(differences, comparisonOptions, comparison, databaseProject.Settings, excludedRegexObjectItemList);

                // Schema SQL is emitted only if any difference in the project's SandboxVsShadow
                // collection is selected.
                bool performSchemaSync = databaseProject.SandboxVsShadow.Any(diff => diff.Selected);

                // Data SQL also needs SandboxVsShadowData to exist and hold at least one table
                // difference that needs synchronization; a null value turns data sync off.
                bool shouldSyncData = performDataSync && databaseProject.SandboxVsShadowData != null && databaseProject.SandboxVsShadowData.TableDifferences.Any(x => x.NeedsSynchronization);

                string revertScript = GenerateRevertScriptContents(performSchemaSync, shouldSyncData, comparison,
                                                                   dataComparison, databaseProject.SqlDsp);
                // Validation, labelled "revert", runs for both public paths before the text is
                // returned, even when the script is empty.
                _scriptValidator.Validate(revertScript, databaseProject.SqlDsp, "revert");

                return revertScript;
            }
        }

        /// <summary>
        /// Schema SQL always comes before data SQL; with both flags false the result is an empty
        /// string, which Revert still wraps and executes.
        /// </summary>
        private string GenerateRevertScriptContents(bool performSchemaSync, bool performDataSync, IComparison comparison, IDataComparison dataComparison, SqlDsp sqlDsp)
        {
            var sb = new StringBuilder();

            if (performSchemaSync)
            {
                CompareMessageLogger.LogCompareMessages(comparison);
                // The stream is passed as a factory, so the remover reads it and leaves out the
                // context reset header before the text is appended.
                sb.Append(_contextResetHeaderRemover.ReadStreamWithoutContextReset(() => comparison.ExecutionBlock.GetStream()));
            }

            if (performDataSync)
            {
                // The data sync SQL is appended after any schema SQL and also receives the schema
                // flag.
                sb.Append(_staticDataSynchronizer.GenerateDataSyncSql(dataComparison, sqlDsp, performSchemaSync, null));
            }

            return sb.ToString();
        }

        /// <summary>
        /// One log4net logger shared by all instances, used for the debug messages around revert
        /// script generation.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(DatabaseRevert));
    }
}

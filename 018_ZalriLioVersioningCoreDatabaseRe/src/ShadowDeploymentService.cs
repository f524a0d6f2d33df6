/*
 * Brings the shadow database up to date in one call. It first asks the deploy type provider what
 * is needed and returns immediately on None. Otherwise it may drop the database (optionally
 * backing it up first), generates a deployment script for the still-unapplied migrations into a
 * temporary file, and runs that file through the sqlcmd executor. Anything other than an
 * incremental build is refused on Azure. After a drop, the connection strategy is recreated as for
 * a non-existent on-premises database so script generation treats it as absent. The temporary
 * script is removed in a finally block whether generation or execution succeeds or not.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.Connections.ConnectionStrategies;
using ZalriLio.Versioning.Core.DatabaseRefresh.Properties;
using ZalriLio.Versioning.Core.Infrastructure.Extensions;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.LocalDb;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.PatchScript;
using ZalriLio.Versioning.Engine.Core.DeploymentScriptGeneration.ShadowDeploymentScript;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
	internal sealed class ShadowDeploymentService : IShadowDeploymentService
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ShadowDeploymentService));
		private readonly IUnappliedMigrationProvider _unappliedMigrationProvider;
		private readonly IScriptGenerationInfoFactory _scriptGenerationInfoFactory;
		private readonly ILogger _logger;
		private readonly IShadowDeployTypeProvider _shadowDeployTypeProvider;
		private readonly ISqlCmdExecutor _sqlCmdExecutor;
		private readonly IShadowDeploymentScriptGenerator _shadowDeploymentScriptGenerator;
		private readonly IPatchScriptStreamWriterFactory _patchScriptStreamWriterFactory;
		private readonly IDatabaseConnectionStrategyFactory _databaseConnectionStrategyFactory;
		private readonly ILocalDbChecker _localDbChecker;
		private readonly IConnectionStringParser _connectionStringParser;
		private readonly IMigrationLogCreationStateRetriever _migrationLogCreationStateRetriever;

		public ShadowDeploymentService(
			ISqlCmdExecutor sqlCmdExecutor,
			IShadowDeploymentScriptGenerator shadowDeploymentScriptGenerator,
			IShadowDeployTypeProvider shadowDeployTypeProvider,
			ILogger logger,
			IUnappliedMigrationProvider unappliedMigrationProvider,
			IScriptGenerationInfoFactory scriptGenerationInfoFactory,
			IPatchScriptStreamWriterFactory patchScriptStreamWriterFactory,
			IDatabaseConnectionStrategyFactory databaseConnectionStrategyFactory,
			ILocalDbChecker localDbChecker,
			IConnectionStringParser connectionStringParser,
			IMigrationLogCreationStateRetriever migrationLogCreationStateRetriever)
		{
			_sqlCmdExecutor = sqlCmdExecutor;
			_shadowDeploymentScriptGenerator = shadowDeploymentScriptGenerator;
			_shadowDeployTypeProvider = shadowDeployTypeProvider;
			_logger = logger;
			_unappliedMigrationProvider = unappliedMigrationProvider;
			_scriptGenerationInfoFactory = scriptGenerationInfoFactory;
			_patchScriptStreamWriterFactory = patchScriptStreamWriterFactory;
			_databaseConnectionStrategyFactory = databaseConnectionStrategyFactory;
			_localDbChecker = localDbChecker;
			_connectionStringParser = connectionStringParser;
			_migrationLogCreationStateRetriever = migrationLogCreationStateRetriever;
		}

		public void DeployShadowDatabase(IDatabaseProject databaseProject, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy, IEnumerable<IMigration> baseline)
		{
			var buildTypeRequired = _shadowDeployTypeProvider.GetDeployTypeForShadow(databaseProject, baseline);
			if (buildTypeRequired == DeployType.None)
				return;

			_logger.Info($"    {EnumExtensions.GetDescription(ProgressStage.EnsuringShadowDatabaseUpdated)}");

			var shadowConnectionInfo = databaseProject.ShadowDatabaseProperties;
			var connectionStrategy = _databaseConnectionStrategyFactory.Create(shadowConnectionInfo);

			// Only BuildOnly may proceed on Azure. Creating, dropping or rebuilding throws before
			// any script runs, using the strategy built before any drop.
			if (buildTypeRequired != DeployType.BuildOnly && connectionStrategy.IsAzure)
				throw new DeploymentException(Resources.ShadowNotSupportedOnAzureMessage);

			if (buildTypeRequired == DeployType.DropAndRebuild || buildTypeRequired == DeployType.DropAndRebuildForDbChanges)
			{
				// Both drop variants go through the same reset path. The old strategy describes a
				// database that no longer exists, which is why it is replaced right after.
				DropShadowDatabase(databaseProject.ShadowDatabaseProperties, databaseProject.Settings, databaseProject.ProjectRootFolder.FullName, cancellationToken, loggingStrategy);

				// Reset our connection strategy
				connectionStrategy = _databaseConnectionStrategyFactory.CreateOnPremisesNonExistent(shadowConnectionInfo);
			}

			_logger.Info("        Building Shadow deployment script...");
			// Path.GetTempFileName creates an empty file on disk, so the finally block must delete
			// it even if nothing is written.
			var shadowDeploymentFileInfo = new FileInfo(Path.GetTempFileName());
			try
			{
				// Read through the current strategy, so after a drop it reflects the freshly
				// reset, non-existent database.
				var migrationLogCreationState = _migrationLogCreationStateRetriever.GetMigrationLogCreationState(connectionStrategy, databaseProject.Settings);

				// The provider reports its own deployType through the out parameter. It is
				// separate from buildTypeRequired and only chooses between the baseline and normal
				// generation info below.
				var unappliedMigrations = _unappliedMigrationProvider.GetUnappliedMigrations(
					databaseProject.Scripts, shadowConnectionInfo, databaseProject.Settings, baseline, migrationLogCreationState, out var deployType)
					.ToList();
				var projectRoot = databaseProject.ProjectRootFolder.FullName;

				// Pre- and post-scripts are always included. Only the unapplied migrations are
				// split by type into migrations and programmable objects.
				var scripts = Scripts.CreateBuilder()
					.SetPreScripts(databaseProject.Scripts.PreScripts)
					.SetPostScripts(databaseProject.Scripts.PostScripts)
					.SetMigrations(unappliedMigrations.OfType<DeployOnceMigration>())
					.SetProgrammableObjects(unappliedMigrations.OfType<DeployChangesMigration>())
					.SetBaselineVersion(databaseProject.Scripts.BaselineVersion)
					.SetLastMigrationVersion(databaseProject.Scripts.LastMigrationVersion)
					.Build();

				// When the unapplied-migration provider asks to baseline an existing database,
				// generation info that includes baseline handling is built instead.
				var generationInfo = deployType == DeployType.BaselineExistingDatabase
					? _scriptGenerationInfoFactory.GetShadowDeploymentScriptWithBaselineGenerationInfo(connectionStrategy, scripts, projectRoot, databaseProject.Settings)
					: _scriptGenerationInfoFactory.GetShadowDeploymentScriptGenerationInfo(connectionStrategy, scripts, projectRoot, databaseProject.Settings);

				// The using block disposes the writer before the file is executed, so the script
				// on disk is complete when sqlcmd reads it.
				using (var sw = _patchScriptStreamWriterFactory.CreatePatchScriptStreamWriter(shadowDeploymentFileInfo.FullName))
				{
					Log.Debug($"Generating Sql Fragment '{shadowDeploymentFileInfo.FullName}'...");
					if (connectionStrategy.IsAzure)
						_shadowDeploymentScriptGenerator.GenerateScriptForAzure(sw, generationInfo);
					else
						_shadowDeploymentScriptGenerator.GenerateScript(sw, generationInfo);
					Log.Debug("Done.");
				}

				// The status text follows the decision from the deploy type provider, not the
				// provider's deployType.
				_logger.Info($"        {GetDeployingStatusText(buildTypeRequired)}");
				_sqlCmdExecutor.ExecuteSqlCmdScript(shadowConnectionInfo, databaseProject.ProjectRootFolder.FullName, shadowDeploymentFileInfo, cancellationToken, loggingStrategy);
			}
			finally
			{
				if (shadowDeploymentFileInfo.Exists)
					shadowDeploymentFileInfo.Delete();
			}
		}

		/// <summary>
		/// A backup runs only when BuildOptionBackupShadowDatabase is set, the instance is not SQL
		/// LocalDb, and BuildOptionSkipLocalSqlBackup is not combined with a local instance.
		/// Example: backup enabled, skip enabled and a local server gives no backup, and the
		/// message reads "Resetting Shadow database...".
		/// </summary>
		public void DropShadowDatabase(DatabaseConnectionInfo shadowConnectionInfo, DatabaseProjectSettings settings, string projectFolderPath, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy)
		{
			var instance = _connectionStringParser.ParseConnectionString(shadowConnectionInfo.ConnectionString).DatabaseServer;
			var shouldSkipBackup = settings.BuildOptionSkipLocalSqlBackup && _localDbChecker.IsLocalInstance(instance);
			var shouldDoBackup = settings.BuildOptionBackupShadowDatabase && !_localDbChecker.IsSqlLocalDb(instance) && !shouldSkipBackup;
			var resetMessagePart = shouldDoBackup ? "Backing-up Shadow database... (Specify BuildOptionBackupShadowDatabase=False to skip this step)" : "Resetting Shadow database...";
			_logger.Info($"        {resetMessagePart}");
			DropDatabase(shadowConnectionInfo, projectFolderPath, cancellationToken, loggingStrategy, shouldDoBackup);
		}

		/// <summary>
		/// BuildOnly and any other unlisted value fall to the incremental wording.
		/// </summary>
		private static string GetDeployingStatusText(DeployType buildTypeRequired)
		{
			string statusText;
			switch (buildTypeRequired)
			{
				case DeployType.DropAndRebuild:
					statusText = "Redeploying Shadow database to verify project changes...";
					break;
				case DeployType.DropAndRebuildForDbChanges:
					statusText = "Redeploying Shadow database to rollback recent changes...";
					break;
				case DeployType.CreateNewDatabase:
					statusText = "Deploying Shadow database...";
					break;
				default:
					statusText = "Incrementally deploying to Shadow database...";
					break;
			}

			return statusText;
		}

		/// <summary>
		/// The database is made read-write first so the optional backup and the drop can run on it.
		/// The backup always precedes the drop so a copy exists before the data is removed.
		/// </summary>
		private void DropDatabase(DatabaseConnectionInfo targetConn, string projectFolderPath, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy, bool doBackupFirst = true)
		{
			_sqlCmdExecutor.ExecuteSqlCmdScript(targetConn, projectFolderPath, Resources.SetDatabaseReadWrite, cancellationToken, loggingStrategy);
			if (doBackupFirst)
				_sqlCmdExecutor.ExecuteSqlCmdScript(targetConn, projectFolderPath, Resources.BackupDatabase, cancellationToken, loggingStrategy);
			_sqlCmdExecutor.ExecuteSqlCmdScript(targetConn, projectFolderPath, Resources.DropDatabase, cancellationToken, loggingStrategy);
		}
	}
}

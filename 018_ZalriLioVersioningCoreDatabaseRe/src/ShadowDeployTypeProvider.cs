/*
 * Decides how the shadow database must be brought up to date by comparing the project's migrations
 * against the migration log read from that database. The project's deploy-once migrations and
 * programmable objects are merged into one list, optionally narrowed to a baseline, and then
 * tested in a fixed order. A missing database yields CreateNewDatabase. Extra or changed log
 * entries, a changed deploy-once sequence, removed trailing scripts or rearranged order yield
 * DropAndRebuild. Remaining unapplied migrations yield BuildOnly, and otherwise None is returned.
 * Every outcome is logged at debug level with the counts gathered along the way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProject;
using ZalriLio.Versioning.Core.VersioningProjectMigrations;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
	public sealed class ShadowDeployTypeProvider : IShadowDeployTypeProvider
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(ShadowDeployTypeProvider));
		private readonly IDatabaseExistenceChecker _databaseExistenceChecker;
		private readonly IConnectionStringParser _connectionStringParser;
		private readonly IMigrationLogHelpers _migrationLogHelpers;
		private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
		private readonly IScriptFileNameParser _scriptFileNameParser;

		public ShadowDeployTypeProvider(IScriptFileNameParser scriptFileNameParser, IMigrationLogHelpers migrationLogHelpers, IMigrationTableInfoRetriever migrationTableInfoRetriever, IDatabaseExistenceChecker databaseExistenceChecker, IConnectionStringParser connectionStringParser)
		{
			_scriptFileNameParser = scriptFileNameParser;
			_migrationLogHelpers = migrationLogHelpers;
			_migrationTableInfoRetriever = migrationTableInfoRetriever;
			_databaseExistenceChecker = databaseExistenceChecker;
			_connectionStringParser = connectionStringParser;
		}

		public DeployType GetDeployTypeForShadow(IDatabaseProject databaseProject, IEnumerable<IMigration> baseline)
		{
			var projectSettings = databaseProject.Settings;
			var shadowDatabaseConnectionInfo = databaseProject.ShadowDatabaseProperties;
			var logContext = _connectionStringParser.ParseConnectionString(shadowDatabaseConnectionInfo.ConnectionString).DatabaseName;

			// Deploy-once migrations come first, then programmable objects. Positions in this list
			// are the project order that the reordering check below relies on through IndexOf.
			IList<IMigration> projectMigrations = databaseProject.Scripts.Migrations.Cast<IMigration>().Concat(databaseProject.Scripts.ProgrammableObjects).ToList();
			// With a null baseline every project migration is kept. Otherwise only migrations
			// whose Id appears in the baseline survive, and projectCount and all later comparisons
			// use that narrowed list.
			if (baseline != null)
			{
				var baselineMigrationsById = new HashSet<Guid>(baseline.Select(o => o.Metadata.Id));
				projectMigrations = projectMigrations.Where(o => baselineMigrationsById.Contains(o.Metadata.Id)).ToList();
			}

			var projectCount = projectMigrations.Count;

			if (!_databaseExistenceChecker.DatabaseExists(shadowDatabaseConnectionInfo))
			{
				Log.Debug($"{logContext}: A full build/deploy of the database will be required as the database does not yet exist. ProjectCount: {projectCount}");
				return DeployType.CreateNewDatabase;
			}

			// Each log entry carries the migration Id, checksum, sequence number and script file
			// name that the checks below compare against.
			var logs = _migrationLogHelpers.GetAppliedMigrations(shadowDatabaseConnectionInfo, databaseProject.Settings.MigrationLogSchemaName).ToList();
			var appliedCount = logs.Count;

			var projectBaseline = ProjectBaselineHelpers.GetProjectBaselineForTarget(projectMigrations, logs);
			// These two counts are drawn from the project's full script sets rather than the
			// baseline-filtered list, and together they feed the final BuildOnly/None decision.
			var appliedDeployOnceMigrations = _migrationLogHelpers.GetAppliedDeployOnceMigrations(databaseProject.Scripts.Migrations, logs);
			var appliedDeployChangesMigrations = _migrationLogHelpers.GetAppliedDeployChangesMigrations(databaseProject.Scripts.ProgrammableObjects, logs);
			var projectAppliedCount = appliedDeployOnceMigrations.Count + appliedDeployChangesMigrations.Count;

			var debugMessage = $"ProjectBaselineCount: {projectBaseline.Count}, TargetAppliedCount: {appliedCount}, ProjectCount: {projectCount}, ProjectAppliedCount: {projectAppliedCount}";

			// ToDictionary throws if the log holds the same MigrationID twice.
			var appliedMigrationChecksums = logs.ToDictionary(o => o.MigrationID, o => o.ScriptChecksum);
			// A project migration is "identical" when it appears in the log and, unless it is a
			// DeployChangesMigration, its logged checksum equals its current contents checksum.
			// Programmable objects only need to be logged, since they are redeployed when changed.
			var projectMigrationsApplied = projectMigrations
				.Where(o => appliedMigrationChecksums.ContainsKey(o.Metadata.Id))
				.Where(o => o is DeployChangesMigration || appliedMigrationChecksums[o.Metadata.Id] == o.Contents.Checksum);

			var appliedMigrationOrder = logs.ToDictionary(o => o.MigrationID, o => o.SequenceNumber);
			// Sorting by log sequence number puts the identical migrations in the order they were
			// applied, which the SequenceEqual test below depends on.
			var projectMigrationsAppliedOrdered = projectMigrationsApplied.OrderBy(o => appliedMigrationOrder[o.Metadata.Id]).ToList();

			var identicalCount = projectMigrationsAppliedOrdered.Count;

			// The two extra database queries for dates run only when debug logging is on, and they
			// only enrich the message.
			if (Log.IsDebugEnabled)
			{
				var lastMigrationAppliedDate = _migrationTableInfoRetriever.GetLastDeployedMigrationDate(shadowDatabaseConnectionInfo, projectSettings.MigrationLogSchemaName);
				var lastObjectModifiedDate = _migrationTableInfoRetriever.GetLastObjectModifiedDate(shadowDatabaseConnectionInfo);
				debugMessage = $"ProjectBaselineIdenticalCount: {identicalCount}, LastMigrationApplied: {(lastMigrationAppliedDate.HasValue ? lastMigrationAppliedDate.ToString() : "unknown")}, LastObjectModified: {(lastObjectModifiedDate.HasValue ? lastObjectModifiedDate.ToString() : "unknown")}, {debugMessage}";
			}

			// Example: the log holds 5 entries but only 4 identical project migrations, because
			// one script was edited or dropped from the project. The applied state cannot be
			// reached incrementally, so the database is rebuilt.
			if (appliedCount > identicalCount)
			{
				Log.Debug($"{logContext}: A full drop/build/deploy of the database will be required as the database has more migrations applied than match between the project and the target. {debugMessage}");
				return DeployType.DropAndRebuild;
			}

			// Compares the deploy-once part of the applied, identical migrations (in applied
			// order) with the deploy-once part of the project baseline, element by element using
			// the migrations' default equality.
			if (!projectMigrationsAppliedOrdered.Where(migr => migr is DeployOnceMigration).SequenceEqual(projectBaseline.Where(migr => migr is DeployOnceMigration)))
			{
				Log.Debug($"{logContext}: A full drop/build/deploy of the database will be required as the content or ordering of project scripts has changed. {debugMessage}");
				return DeployType.DropAndRebuild;
			}

			// Catches the case where more scripts are logged than the project now contains.
			if (appliedCount > projectCount)
			{
				Log.Debug($"{logContext}: A full drop/build/deploy of the database will be required as one or more of the trailing scripts has been removed from the project. {debugMessage}");
				return DeployType.DropAndRebuild;
			}

			//Check migration ordering
			var orderedAppliedMigrations = logs.Where(o => IsDeployOnceMigration(o.ScriptFilename)).OrderBy(o => o.SequenceNumber).ToList();
			// Sorting by IndexOf keeps the project list order for deploy-once migrations only.
			var orderedMigrations = projectMigrations.OfType<DeployOnceMigration>().OrderBy(p => projectMigrations.IndexOf(p)).ToList();
			var hasChanged = false;
			var j = 0;
			// Walks the project order and the applied order in step, stopping once the applied
			// list runs out so new trailing migrations are not treated as a change. Example:
			// applied A,B and project A,C,B gives a mismatch at the second position (B vs C), so
			// hasChanged becomes true.
			foreach (var sortedMigration in orderedMigrations)
			{
				if (j >= orderedAppliedMigrations.Count)
					break;
				if (orderedAppliedMigrations[j].MigrationID != sortedMigration.Metadata.Id)
				{
					hasChanged = true;
					break;
				}

				j++;
			}

			if (hasChanged)
			{
				Log.Debug($"{logContext}: A full drop/build/deploy of the database will be required as the project script sequence has been rearranged since the last deployment. {debugMessage}");
				return DeployType.DropAndRebuild;
			}

			// Reached only when every earlier check passed. Any gap between applied and total
			// project migrations means an incremental deploy is enough.
			if (projectAppliedCount != projectCount)
			{
				Log.Debug($"{logContext}: An incremental build/deploy of the database will be required as there are unapplied migrations. {debugMessage}");
				return DeployType.BuildOnly;
			}

			Log.Debug($"{logContext}: No build is required as all migrations have been applied. {debugMessage}");
			return DeployType.None;
		}

		/// <summary>
		/// A log entry counts as deploy-once only when its file name, stripped of any folder, is
		/// accepted by the script file name parser. Other entries are left out of the ordering
		/// check.
		/// </summary>
		private bool IsDeployOnceMigration(string scriptFilename)
		{
			return _scriptFileNameParser.IsValidFileName(Path.GetFileName(scriptFilename));
		}
	}
}

/*
 * Decides which project migrations and programmable objects still need deploying to a target
 * database, and which kind of deployment that takes. GetUnappliedMigrations merges both script
 * kinds into one list and narrows it to a baseline if one is given. It then returns early based on
 * the migration log's creation state and whether user objects exist. Only when none of those cases
 * match does it read the applied migrations from the log and compare. The deploy type is returned
 * through the out parameter on every path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using log4net;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.VersioningProjectMigrations.MigrationLogState;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.DatabaseInteraction.Connection;

namespace ZalriLio.Versioning.Core.VersioningProjectMigrations
{
internal sealed class UnappliedMigrationProvider : IUnappliedMigrationProvider
{
	private static readonly ILog Log = LogManager.GetLogger(typeof (UnappliedMigrationProvider));
	private readonly IConnectionStringParser _connectionStringParser;
	private readonly IMigrationLogHelpers _migrationLogHelpers;
	private readonly IMigrationTableInfoRetriever _migrationTableInfoRetriever;
	public UnappliedMigrationProvider(IMigrationLogHelpers migrationLogHelpers, IMigrationTableInfoRetriever migrationTableInfoRetriever, IConnectionStringParser connectionStringParser)
	{
		_migrationLogHelpers = migrationLogHelpers;
		_migrationTableInfoRetriever = migrationTableInfoRetriever;
		_connectionStringParser = connectionStringParser;
	}
	public IList<IMigration> GetUnappliedMigrations(Scripts scripts, DatabaseConnectionInfo connection, DatabaseProjectSettings databaseProjectSettings, IEnumerable<IMigration> baseline, MigrationLogCreationState migrationLogCreationState,
		out DeployType buildTypeRequired)
	{
		var databaseName = _connectionStringParser.ParseConnectionString(connection.ConnectionString).DatabaseName;
		var allMigrations = scripts.Migrations
			.Cast<IMigration>()
			.Concat(scripts.ProgrammableObjects)
			.ToList();
		// A non-null baseline restricts the scripts considered to those whose Id appears in it, so
		// an empty baseline leaves nothing to consider.
		if (baseline != null)
		{
			var baselineMigrationsById = new HashSet<Guid>(baseline.Select(o => o.Metadata.Id));
			allMigrations = allMigrations.Where(o => baselineMigrationsById.Contains(o.Metadata.Id)).ToList();
		}
		var migrationFileCount = allMigrations.Count;
		// With no database, nothing can have been applied yet, so every considered script is
		// returned.
		if (migrationLogCreationState == MigrationLogCreationState.NoDatabase)
		{
			Log.Debug($"{databaseName}: A full build/deploy of the database will be required as the database does not yet exist. ProjectCount: {migrationFileCount}");
			buildTypeRequired = DeployType.CreateNewDatabase;
			return allMigrations;
		}
		// The log table is missing or empty, but there are no scripts to consider. The returned
		// list is therefore empty.
		if ((migrationLogCreationState == MigrationLogCreationState.NoTable || migrationLogCreationState == MigrationLogCreationState.EmptyTable) && allMigrations.Count == 0)
		{
			Log.Debug($"{databaseName}: No build is required because only the MigrationLog table is pending deployment. ProjectCount: {migrationFileCount}");
			buildTypeRequired = DeployType.None;
			return allMigrations;
		}
		// A missing log table on a database that already holds user objects gets a baseline deploy
		// of all scripts. Without user objects, this case falls through to the log comparison
		// below.
		if (migrationLogCreationState == MigrationLogCreationState.NoTable && allMigrations.Count != 0 && _migrationTableInfoRetriever.HasAtLeastOneUserObject(connection))
		{
			Log.Debug(
				$"{databaseName}: A baseline build/deploy of the existing database will be required as the MigrationLog table doesn't exist and there are unapplied migrations. ProjectCount: {migrationFileCount}");
			buildTypeRequired = DeployType.BaselineExistingDatabase;
			return allMigrations;
		}
		// Now check to see if any migration files defined in the database project are not
		// present in the database.
		var migrationLogs = _migrationLogHelpers.GetAppliedMigrations(connection, databaseProjectSettings.MigrationLogSchemaName).ToList();
		var targetAppliedCount = migrationLogs.Count;
		// The project baseline and the raw applied count are used only in the log message.
		var projectBaseline = ProjectBaselineHelpers.GetProjectBaselineForTarget(allMigrations, migrationLogs);
		var appliedDeployOnceMigrations = _migrationLogHelpers.GetAppliedDeployOnceMigrations(scripts.Migrations, migrationLogs);
		var appliedDeployChangesMigrations = _migrationLogHelpers.GetAppliedDeployChangesMigrations(scripts.ProgrammableObjects, migrationLogs);
		var consideredIds = new HashSet<Guid>(allMigrations.Select(o => o.Metadata.Id));
		// Applied entries are kept only if their Id is in the considered set, so scripts outside a
		// supplied baseline never count as applied.
		var appliedMigrations = appliedDeployOnceMigrations.Cast<IMigration>().Concat(appliedDeployChangesMigrations).Where(o => consideredIds.Contains(o.Metadata.Id)).ToList();
		var appliedMigrationsCount = appliedMigrations.Count;
		var currentStateMessage = $"ProjectBaselineCount: {projectBaseline.Count}, TargetAppliedCount: {targetAppliedCount}, ProjectCount: {migrationFileCount}, ProjectAppliedCount: {appliedMigrationsCount}";
		// The decision compares counts, not contents. For example, with 5 considered scripts and 3
		// applied, Except returns the remaining 2.
		if (appliedMigrationsCount != migrationFileCount)
		{
			Log.Debug($"{databaseName}: An incremental build/deploy of the database will be required as there are unapplied migrations. " + currentStateMessage);
			buildTypeRequired = DeployType.BuildOnly;
			return allMigrations.Except(appliedMigrations).ToList();
		}
		Log.Debug(string.Format($"{databaseName}: No build is required as all migrations have been applied. " + currentStateMessage));
		buildTypeRequired = DeployType.None;
		// All considered scripts are counted as applied, so a new empty list is returned.
		return new List<IMigration>();
	}

}
}

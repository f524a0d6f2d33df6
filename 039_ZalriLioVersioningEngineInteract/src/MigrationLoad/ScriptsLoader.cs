/*
 * Loads a database project's scripts from disk into one Scripts or ParsedScripts value:
 * pre-scripts, post-scripts, deploy-once migrations, deploy-changes scripts, and the baseline and
 * last migration versions. Each entry point first checks the folder and file layout with a
 * validator chosen from the project settings. It then picks a versioning strategy the same way and
 * calls the individual loaders. The first two entry points also pass the assembled collection
 * through every registered scripts validator. The overload taking a file list builds its result
 * without that pass.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.Filesystem.Versioning;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
	internal sealed class ScriptsLoader : IScriptsLoader
	{
		private readonly IMigrationFileAndFolderValidatorFactory _migrationFileAndFolderValidatorFactory;
		private readonly IPreScriptLoader _preScriptLoader;
		private readonly IPostScriptLoader _postScriptLoader;
		private readonly IMigrationCollectionLoader<DeployOnceMigration> _migrationsLoader;
		private readonly IMigrationCollectionLoader<DeployChangesMigration> _programmableObjectsLoader;
		private readonly IMigrationVersioningStrategyFactory _migrationVersioningStrategyFactory;
		/// <summary>
		/// Run in collection order over the fully assembled Scripts after all loading is done.
		/// </summary>
		private readonly IReadOnlyCollection<IScriptsValidator> _scriptsValidators;

		public ScriptsLoader(
			IMigrationFileAndFolderValidatorFactory migrationFileAndFolderValidatorFactory,
			IPreScriptLoader preScriptLoader,
			IPostScriptLoader postScriptLoader,
			IMigrationCollectionLoader<DeployOnceMigration> migrationsLoader,
			IMigrationCollectionLoader<DeployChangesMigration> programmableObjectsLoader,
			IMigrationVersioningStrategyFactory migrationVersioningStrategyFactory,
			IReadOnlyCollection<IScriptsValidator> scriptsValidators)
		{
			_migrationFileAndFolderValidatorFactory = migrationFileAndFolderValidatorFactory;
			_preScriptLoader = preScriptLoader;
			_postScriptLoader = postScriptLoader;
			_migrationsLoader = migrationsLoader;
			_programmableObjectsLoader = programmableObjectsLoader;
			_migrationVersioningStrategyFactory = migrationVersioningStrategyFactory;
			_scriptsValidators = scriptsValidators;
		}

		/// <summary>
		/// Reads scripts without parsing them. The two versions come from the strategy selected by
		/// the project's own settings.
		/// </summary>
		public Scripts LoadScripts(ProjectFileSystemInfo projectFileSystemInfo)
		{
			// Runs before anything is read, so the loaders work on a layout the validator has
			// already checked.
			ValidateFilesystem(projectFileSystemInfo);

			var migrationVersioningStrategy = _migrationVersioningStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);

			var preScripts = _preScriptLoader.Load(projectFileSystemInfo);
			var postScripts = _postScriptLoader.Load(projectFileSystemInfo);
			var migrations = _migrationsLoader.ReadAllMigrationsFromDisk(projectFileSystemInfo);
			var programmableObjects = _programmableObjectsLoader.ReadAllMigrationsFromDisk(projectFileSystemInfo);
			var baselineVersion = migrationVersioningStrategy.GetBaselineVersion(projectFileSystemInfo);
			var lastMigrationVersion = migrationVersioningStrategy.GetLastMigrationVersion(projectFileSystemInfo);

			var scripts = Scripts.CreateBuilder()
				.SetPreScripts(preScripts)
				.SetPostScripts(postScripts)
				.SetMigrations(migrations)
				.SetProgrammableObjects(programmableObjects)
				.SetBaselineVersion(baselineVersion)
				.SetLastMigrationVersion(lastMigrationVersion)
				.Build();

			// Validators run after Build, so each one sees every kind of script and both versions
			// together.
			foreach (var scriptsValidator in _scriptsValidators)
				scriptsValidator.Validate(projectFileSystemInfo, scripts);

			return scripts;
		}

		/// <summary>
		/// Parses and validates every migration and deploy-changes script against the validation
		/// database. It then checks the whole set as untyped Scripts before returning the parsed
		/// form.
		/// </summary>
		public ParsedScripts LoadAndParseAndValidateScripts(
			ProjectFileSystemInfo projectFileSystemInfo,
			ValidationDatabaseInfo validationDatabaseInfo,
			DatabaseProjectSettings settings)
		{
			ValidateFilesystem(projectFileSystemInfo);

			var migrationVersioningStrategy = _migrationVersioningStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);

			// Materialized once because the same pre- and post-script sequences go into both the
			// Scripts builder and the ParsedScripts builder; without ToList the loader's sequence
			// could be enumerated twice.
			var preScripts = _preScriptLoader.Load(projectFileSystemInfo).ToList();
			var postScripts = _postScriptLoader.Load(projectFileSystemInfo).ToList();
			var migrations = _migrationsLoader.ParseAndValidateAllMigrations(projectFileSystemInfo, validationDatabaseInfo, settings);
			var programmableObjects = _programmableObjectsLoader.ParseAndValidateAllMigrations(projectFileSystemInfo, validationDatabaseInfo, settings);
			var baselineVersion = migrationVersioningStrategy.GetBaselineVersion(projectFileSystemInfo);
			var lastMigrationVersion = migrationVersioningStrategy.GetLastMigrationVersion(projectFileSystemInfo);

			// Only the Migration part of each parsed result goes in here, so the scripts
			// validators see the same shape LoadScripts produces.
			var untypedScripts = Scripts.CreateBuilder()
				.SetPreScripts(preScripts)
				.SetPostScripts(postScripts)
				.SetMigrations(migrations.Select(x => x.Migration))
				.SetProgrammableObjects(programmableObjects.Select(x => x.Migration))
				.SetBaselineVersion(baselineVersion)
				.SetLastMigrationVersion(lastMigrationVersion)
				.Build();

			foreach (var scriptsValidator in _scriptsValidators)
				scriptsValidator.Validate(projectFileSystemInfo, untypedScripts);

			return ParsedScripts.CreateBuilder()
				.SetPreScripts(preScripts)
				.SetPostScripts(postScripts)
				.SetDeployOnceMigrations(migrations)
				.SetDeployChangesMigrations(programmableObjects)
				.SetBaselineVersion(baselineVersion)
				.SetLastMigrationVersion(lastMigrationVersion)
				.Build();
		}

		/// <summary>
		/// Parses and validates only the files in filesToLoad, which is passed to both migration
		/// loaders. It returns the parsed result without running the scripts validators.
		/// </summary>
		public ParsedScripts LoadAndParseAndValidateScripts(ProjectFileSystemInfo projectFileSystemInfo,
			ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IReadOnlyCollection<string> filesToLoad)
		{
			ValidateFilesystem(projectFileSystemInfo);

			var migrationVersioningStrategy = _migrationVersioningStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);

			var preScripts = _preScriptLoader.Load(projectFileSystemInfo);
			var postScripts = _postScriptLoader.Load(projectFileSystemInfo);
			var migrations = _migrationsLoader.ParseAndValidateMigrations(projectFileSystemInfo, validationDatabaseInfo, settings, filesToLoad);
			var programmableObjects = _programmableObjectsLoader.ParseAndValidateMigrations(
				projectFileSystemInfo, validationDatabaseInfo, settings, filesToLoad);

			var baselineVersion = migrationVersioningStrategy.GetBaselineVersion(projectFileSystemInfo);
			var lastMigrationVersion = migrationVersioningStrategy.GetLastMigrationVersion(projectFileSystemInfo);

			return ParsedScripts.CreateBuilder()
				.SetPreScripts(preScripts)
				.SetPostScripts(postScripts)
				.SetDeployOnceMigrations(migrations)
				.SetDeployChangesMigrations(programmableObjects)
				.SetBaselineVersion(baselineVersion)
				.SetLastMigrationVersion(lastMigrationVersion)
				.Build();
		}

		/// <summary>
		/// The validator is picked from the project's settings on every call, so each load uses the
		/// settings carried by its own ProjectFileSystemInfo.
		/// </summary>
		private void ValidateFilesystem(ProjectFileSystemInfo projectFileSystemInfo)
		{
			var migrationFileAndFolderValidator = _migrationFileAndFolderValidatorFactory.GetValidator(projectFileSystemInfo.DatabaseProjectSettings);
			migrationFileAndFolderValidator.Validate(projectFileSystemInfo);
		}
	}
}

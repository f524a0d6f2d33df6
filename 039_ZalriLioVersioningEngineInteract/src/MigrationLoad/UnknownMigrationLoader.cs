/*
 * Loads a single script file whose kind is not known in advance and hands it to the caller through
 * one of two callbacks. The file's type is looked up among DeployOnce and DeployChanges. A
 * deploy-once file is loaded with the baseline folder path from the saving strategy for the
 * project settings. Any other result is loaded as a deploy-changes script. The validating variant
 * parses and validates the loaded script against the validation database before it invokes the
 * callback.
 */
using System;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
	internal sealed class UnknownMigrationLoader : IUnknownMigrationLoader
	{
		private readonly IScriptTypeRetriever _scriptTypeRetriever;
		private readonly IDeployOnceMigrationLoader _deployOnceMigrationLoader;
		private readonly IDeployChangesMigrationLoader _deployChangesMigrationLoader;
		private readonly IChangeScriptValidator<DeployOnceMigration> _migrationValidator;
		private readonly IChangeScriptValidator<DeployChangesMigration> _programmableObjectValidator;
		private readonly IMigrationSavingStrategyFactory _migrationSavingStrategyFactory;
		
		public UnknownMigrationLoader
		(
			IScriptTypeRetriever scriptTypeRetriever, IDeployOnceMigrationLoader deployOnceMigrationLoader,
			IDeployChangesMigrationLoader deployChangesMigrationLoader,
			IChangeScriptValidator<DeployOnceMigration> migrationValidator, IChangeScriptValidator<DeployChangesMigration> programmableObjectValidator,
			IMigrationSavingStrategyFactory migrationSavingStrategyFactory
		)
		{
			_scriptTypeRetriever = scriptTypeRetriever;
			_deployOnceMigrationLoader = deployOnceMigrationLoader;
			_deployChangesMigrationLoader = deployChangesMigrationLoader;
			_migrationValidator = migrationValidator;
			_programmableObjectValidator = programmableObjectValidator;
			_migrationSavingStrategyFactory = migrationSavingStrategyFactory;
		}

		public void LoadMigration(string deployFilePath, ProjectFileSystemInfo projectFileSystemInfo, Action<DeployOnceMigration> migrationCallback, Action<DeployChangesMigration> programmableObjectCallback)
		{
			// Only DeployOnce and DeployChanges are allowed; any result other than DeployOnce
			// falls through to the deploy-changes path below.
			if (_scriptTypeRetriever.RetrieveValidScriptType(deployFilePath, projectFileSystemInfo, new[] { ScriptType.DeployOnce, ScriptType.DeployChanges }) == ScriptType.DeployOnce)
			{
				var migration = LoadDeployOnceMigrationFromDisk(deployFilePath, projectFileSystemInfo);
				migrationCallback(migration);
				// Returning here means only one callback runs per file.
				return;
			}

			var programmableObject = _deployChangesMigrationLoader.LoadMigrationFromDisk(deployFilePath, projectFileSystemInfo);
			programmableObjectCallback(programmableObject);
		}

		public void LoadAndValidateMigration(string deployFilePath, ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo,
															Action<DeployOnceMigration> migrationCallback, Action<DeployChangesMigration> programmableObjectCallback)
		{
			// Same type lookup as LoadMigration; the settings come from the project file system
			// info and are passed on to the validators.
			var type = _scriptTypeRetriever.RetrieveValidScriptType(deployFilePath, projectFileSystemInfo, new[] { ScriptType.DeployOnce, ScriptType.DeployChanges });
			var settings = projectFileSystemInfo.DatabaseProjectSettings;
			if (type == ScriptType.DeployOnce)
			{
				var migration = LoadDeployOnceMigrationFromDisk(deployFilePath, projectFileSystemInfo);
				// Validation comes before the callback, so the callback receives the migration
				// only after parsing and validation have run.
				_migrationValidator.ParseAndValidate(deployFilePath, migration, validationDatabaseInfo, settings);
				migrationCallback(migration);
			}
			else
			{
				var programmableObject = _deployChangesMigrationLoader.LoadMigrationFromDisk(deployFilePath, projectFileSystemInfo);
				_programmableObjectValidator.ParseAndValidate(deployFilePath, programmableObject, validationDatabaseInfo, settings);
				programmableObjectCallback(programmableObject);
			}
		}

		/// <summary>
		/// Deploy-once loading needs the baseline folder, which the saving strategy for the
		/// project's settings computes from the project layout.
		/// </summary>
		private DeployOnceMigration LoadDeployOnceMigrationFromDisk(string deployFilePath, ProjectFileSystemInfo projectFileSystemInfo)
		{
			var baselineFolderPath = _migrationSavingStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings).GetBaselineFolderPath(projectFileSystemInfo);
			return _deployOnceMigrationLoader.LoadMigrationFromDisk(deployFilePath, projectFileSystemInfo, baselineFolderPath);
		}
	}
}

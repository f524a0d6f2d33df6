/*
 * Finds the project's DeployOnce migration files, loads each into a DeployOnceMigration, orders
 * them, and can also parse and validate them. Two strategies are chosen from the settings on every
 * load: a saving strategy that supplies the baseline folder handed to the file loader, and an
 * ordering strategy that supplies the sort comparer. After sorting, ApplyLegacyBaselining may mark
 * a leading run of migrations as baselined, up to a configured migration. The Read methods return
 * only the migrations. The ParseAndValidate methods hand the processed scripts to the validator in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    internal sealed class DeployOnceMigrationCollectionLoader : IMigrationCollectionLoader<DeployOnceMigration>
    {
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IParallelScriptProcessor _parallelScriptProcessor;
        private readonly IDeployOnceMigrationLoader _deployOnceMigrationLoader;
        private readonly IChangeScriptValidator<DeployOnceMigration> _migrationValidator;
        /// <summary>
        /// Picks the ordering strategy whose comparer sorts migrations; it is resolved per load
        /// from the settings passed in.
        /// </summary>
        private readonly IMigrationOrderingStrategyFactory _migrationOrderingStrategyFactory;
        /// <summary>
        /// Picks the saving strategy that knows where baseline scripts live for the given settings.
        /// </summary>
        private readonly IMigrationSavingStrategyFactory _migrationSavingStrategyFactory;

        public DeployOnceMigrationCollectionLoader(IScriptFileRetriever scriptFileRetriever,
            IParallelScriptProcessor parallelScriptProcessor,
            IDeployOnceMigrationLoader deployOnceMigrationLoader,
            IChangeScriptValidator<DeployOnceMigration> migrationValidator,
            IMigrationOrderingStrategyFactory migrationOrderingStrategyFactory,
            IMigrationSavingStrategyFactory migrationSavingStrategyFactory)
        {
            _scriptFileRetriever = scriptFileRetriever;
            _parallelScriptProcessor = parallelScriptProcessor;
            _deployOnceMigrationLoader = deployOnceMigrationLoader;
            _migrationValidator = migrationValidator;
            _migrationOrderingStrategyFactory = migrationOrderingStrategyFactory;
            _migrationSavingStrategyFactory = migrationSavingStrategyFactory;
        }

        /// <summary>
        /// Read methods use projectFileSystemInfo.DatabaseProjectSettings for the baseline folder,
        /// ordering and legacy baselining.
        /// </summary>
        public IReadOnlyCollection<DeployOnceMigration> ReadAllMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationsFiles = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo);
            return LoadScriptsInParallel(projectFileSystemInfo, migrationsFiles, projectFileSystemInfo.DatabaseProjectSettings)
                .Select(x => x.Script)
                .ToList();
        }

        /// <summary>
        /// filesToLoad is applied inside GetMigrationScripts; every later step matches
        /// ReadAllMigrationsFromDisk.
        /// </summary>
        public IReadOnlyCollection<DeployOnceMigration> ReadMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> filesToLoad)
        {
            var migrationsFiles = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo, filesToLoad);
            return LoadScriptsInParallel(projectFileSystemInfo, migrationsFiles, projectFileSystemInfo.DatabaseProjectSettings)
                .Select(x => x.Script)
                .ToList();
        }

        /// <summary>
        /// Unlike the Read methods, the settings argument drives the baseline folder, ordering and
        /// baselining here, as well as validation.
        /// </summary>
        public IReadOnlyCollection<ParsedMigration<DeployOnceMigration>> ParseAndValidateAllMigrations(ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings)
        {
            var migrationsFiles = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo);
            var scriptsToParse = LoadScriptsInParallel(projectFileSystemInfo, migrationsFiles, settings);

            return ParseScriptsInParallel(validationDatabaseInfo, settings, scriptsToParse);
        }

        public IReadOnlyCollection<ParsedMigration<DeployOnceMigration>> ParseAndValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IEnumerable<string> filesToLoad)
        {
            var migrationsFiles = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo, filesToLoad);
            var scriptsToParse = LoadScriptsInParallel(projectFileSystemInfo, migrationsFiles, settings);
            return ParseScriptsInParallel(validationDatabaseInfo, settings, scriptsToParse);
        }

        /// <summary>
        /// The baseline folder is worked out once, before the parallel work, and shared by every
        /// file load. OrderBy is deferred here and runs when ApplyLegacyBaselining or a caller
        /// enumerates the result.
        /// </summary>
        private IEnumerable<ChangeScriptWithFilePath<DeployOnceMigration>> LoadScriptsInParallel(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> scriptFiles, DatabaseProjectSettings settings)
        {
            var baselineFolderPath = _migrationSavingStrategyFactory.GetStrategy(settings)
                                                                    .GetBaselineFolderPath(projectFileSystemInfo);
            var migrationComparer = _migrationOrderingStrategyFactory.GetStrategy(settings)
                                                                     .GetMigrationComparer();

            var migrations = _parallelScriptProcessor
                .ProcessScripts(scriptFiles, filePath => new ChangeScriptWithFilePath<DeployOnceMigration>(filePath, _deployOnceMigrationLoader.LoadMigrationFromDisk(filePath, projectFileSystemInfo, baselineFolderPath)))
                .OrderBy(x => x, migrationComparer);

            return ApplyLegacyBaselining(migrations, settings);
        }

        private IReadOnlyCollection<ParsedMigration<DeployOnceMigration>> ParseScriptsInParallel(ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IEnumerable<ChangeScriptWithFilePath<DeployOnceMigration>> migrations)
        {
            return _parallelScriptProcessor.ProcessScripts(
                migrations,
                migration => _migrationValidator.ParseAndValidate(migration.FilePath, migration.Script, validationDatabaseInfo, settings)
            );
        }

        /// <summary>
        /// Applies only when BaseliningStrategy is FileBased and BaselineUpToMigrationId is not
        /// blank; otherwise the ordered sequence is returned as it is. Walking in order, every
        /// migration up to and including the one the pointer names is rebuilt with its baseline
        /// flag set, and the rest pass through unchanged. For example, with ordered A, B, C, D and
        /// a pointer naming B, the result is A and B baselined, then C and D as loaded. If nothing
        /// matches, no migration is marked.
        /// </summary>
        private static IEnumerable<ChangeScriptWithFilePath<DeployOnceMigration>> ApplyLegacyBaselining(IOrderedEnumerable<ChangeScriptWithFilePath<DeployOnceMigration>> orderedMigrations, DatabaseProjectSettings databaseProjectSettings)
        {
            var baselinePointer = databaseProjectSettings.BaselineUpToMigrationId;

            if (databaseProjectSettings.BaseliningStrategy != BaseliningStrategy.FileBased || string.IsNullOrWhiteSpace(baselinePointer))
            {
                return orderedMigrations;
            }

            // A pointer that parses as a Guid is matched only by metadata Id; any other text is
            // matched only by file name.
            var hasAGuid = Guid.TryParse(baselinePointer, out var baselineId);

            var baselinedMigrations = new List<ChangeScriptWithFilePath<DeployOnceMigration>>();

            var materialised = orderedMigrations.ToList();

            foreach (var migration in materialised)
            {
                var script = migration.Script;
                // Each migration is marked before the match test, so the migration the pointer
                // names is baselined too.
                baselinedMigrations.Add(new ChangeScriptWithFilePath<DeployOnceMigration>(migration.FilePath, script.ToBuilder().SetBaseline(true).Build()));

                var foundById = hasAGuid && script.Metadata.Id.Equals(baselineId);
                // The comparison is ordinal and case-sensitive against the file-name part of
                // DisplayName; directories are ignored.
                var foundByName = !hasAGuid && string.Equals(Path.GetFileName(script.DisplayName), baselinePointer);

                if (foundById || foundByName)
                {
                    // Skip uses the count already marked, so each remaining migration appears once
                    // and unmarked, in sorted order.
                    return baselinedMigrations.Concat(materialised.Skip(baselinedMigrations.Count));
                }
            }

            // No migration matched the pointer, so the sorted list is returned with no baseline
            // flags changed.
            return materialised;
        }
    }
}

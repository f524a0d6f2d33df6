/*
 * Collects the project's DeployChanges scripts, loads each file into a DeployChangesMigration,
 * sorts the results, and can also parse and validate them. Each public method first builds a list
 * of file paths through FindAllProgrammableObjectsOnDisk or FindProgrammableObjectsOnDisk. It then
 * passes that list to LoadScriptsInParallel, which loads and sorts. The Read methods return only
 * the loaded migrations. The ParseAndValidate methods pass the sorted scripts on to
 * ParseScriptsInParallel. The sort comparer is built on every call from the project's
 * DatabaseProjectSettings, so a settings change takes effect on the next load.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Migrations;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.DeploymentOrder;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    internal sealed class DeployChangesMigrationCollectionLoader : IMigrationCollectionLoader<DeployChangesMigration> {
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IParallelScriptProcessor _parallelScriptProcessor;
        private readonly IDeployChangesMigrationLoader _deployChangesMigrationLoader;
        private readonly IChangeScriptValidator<DeployChangesMigration> _programmableObjectValidator;
        /// <summary>
        /// Builds the comparer that fixes deployment order; it is requested again on each load, not
        /// cached here.
        /// </summary>
        private readonly IProgrammableObjectComparerFactory _programmableObjectComparerFactory;

        public DeployChangesMigrationCollectionLoader(IScriptFileRetriever scriptFileRetriever,
            IParallelScriptProcessor parallelScriptProcessor,
            IDeployChangesMigrationLoader deployChangesMigrationLoader,
            IChangeScriptValidator<DeployChangesMigration> programmableObjectValidator,
            IProgrammableObjectComparerFactory programmableObjectComparerFactory)
        {
            _programmableObjectComparerFactory = programmableObjectComparerFactory;
            _scriptFileRetriever = scriptFileRetriever;
            _parallelScriptProcessor = parallelScriptProcessor;
            _deployChangesMigrationLoader = deployChangesMigrationLoader;
            _programmableObjectValidator = programmableObjectValidator;
        }

        /// <summary>
        /// Returns the migrations without their file paths, in the comparer's order, because Select
        /// and ToList keep the sorted sequence as it is.
        /// </summary>
        public IReadOnlyCollection<DeployChangesMigration> ReadAllMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var programmableObjectsFiles = FindAllProgrammableObjectsOnDisk(projectFileSystemInfo);
            return LoadScriptsInParallel(projectFileSystemInfo, programmableObjectsFiles)
                .Select(x => x.Script)
                .ToList();
        }

        /// <summary>
        /// filesToLoad narrows only the programmable object scripts; every additional script in the
        /// project is still loaded, because FindProgrammableObjectsOnDisk returns them unfiltered.
        /// </summary>
        public IReadOnlyCollection<DeployChangesMigration> ReadMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> filesToLoad)
        {
            var programmableObjectsFiles = FindProgrammableObjectsOnDisk(projectFileSystemInfo, filesToLoad);
            return LoadScriptsInParallel(projectFileSystemInfo, programmableObjectsFiles)
                .Select(x => x.Script)
                .ToList();
        }

        /// <summary>
        /// Loading and sorting come before parsing. The settings argument reaches only the
        /// validator, while the sort comparer still comes from
        /// projectFileSystemInfo.DatabaseProjectSettings.
        /// </summary>
        public IReadOnlyCollection<ParsedMigration<DeployChangesMigration>> ParseAndValidateAllMigrations(ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings)
        {
            var programmableObjectsFiles = FindAllProgrammableObjectsOnDisk(projectFileSystemInfo);
            var scriptsToParse = LoadScriptsInParallel(projectFileSystemInfo, programmableObjectsFiles);

            return ParseScriptsInParallel(validationDatabaseInfo, settings, scriptsToParse);
        }

        public IReadOnlyCollection<ParsedMigration<DeployChangesMigration>> ParseAndValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IEnumerable<string> filesToLoad)
        {
            var programmableObjectsFiles = FindProgrammableObjectsOnDisk(projectFileSystemInfo, filesToLoad);
            var scriptsToParse = LoadScriptsInParallel(projectFileSystemInfo, programmableObjectsFiles);
            return ParseScriptsInParallel(validationDatabaseInfo, settings, scriptsToParse);
        }

        /// <summary>
        /// Additional scripts are always included. Programmable object scripts join them only when
        /// DeployChangesForProgrammableObjects is true, and a null value counts as false. Union
        /// drops any path found in both lists and keeps first-seen order, so programmable object
        /// paths come first, then the additional ones not already listed.
        /// </summary>
        private IEnumerable<string> FindAllProgrammableObjectsOnDisk(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var additionalScriptFiles = _scriptFileRetriever.GetAdditionalScripts(projectFileSystemInfo);
            if (!projectFileSystemInfo.DatabaseProjectSettings.DeployChangesForProgrammableObjects.GetValueOrDefault())
            {
                return additionalScriptFiles;
            }

            var programmableObjectScriptFiles = _scriptFileRetriever.GetProgrammableObjectScripts(projectFileSystemInfo);

            return programmableObjectScriptFiles.Union(additionalScriptFiles);
        }

        /// <summary>
        /// Same choice as FindAllProgrammableObjectsOnDisk, except filesToLoad is passed only to
        /// GetProgrammableObjectScripts.
        /// </summary>
        private IEnumerable<string> FindProgrammableObjectsOnDisk(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> filesToLoad)
        {
            var additionalScriptFiles = _scriptFileRetriever.GetAdditionalScripts(projectFileSystemInfo);
            if (!projectFileSystemInfo.DatabaseProjectSettings.DeployChangesForProgrammableObjects.GetValueOrDefault())
            {
                return additionalScriptFiles;
            }
            var programmableObjectScriptFiles = _scriptFileRetriever.GetProgrammableObjectScripts(projectFileSystemInfo, filesToLoad);

            return programmableObjectScriptFiles.Union(additionalScriptFiles);
        }

        /// <summary>
        /// Each path is paired with its loaded migration so later validation can report the file.
        /// The first ToList collects the processor's output before sorting. OrderBy is stable, so
        /// only ties between equal scripts keep the order the processor returned. The second ToList
        /// stores the sorted result, so enumerating it again does not sort again.
        /// </summary>
        private IEnumerable<ChangeScriptWithFilePath<DeployChangesMigration>> LoadScriptsInParallel(ProjectFileSystemInfo projectFileSystemInfo, IEnumerable<string> scriptFiles)
        {
            var programmableObjectComparer = _programmableObjectComparerFactory.GetComparer(projectFileSystemInfo.DatabaseProjectSettings);

            return _parallelScriptProcessor
                .ProcessScripts(scriptFiles, filePath => new ChangeScriptWithFilePath<DeployChangesMigration>(filePath, _deployChangesMigrationLoader.LoadMigrationFromDisk(filePath, projectFileSystemInfo)))
                .ToList()
                .OrderBy(x => x, programmableObjectComparer)
                .ToList();
        }

        /// <summary>
        /// Validates each script with its own path, validation database info and settings; the
        /// returned collection comes straight from the processor.
        /// </summary>
        private IReadOnlyCollection<ParsedMigration<DeployChangesMigration>> ParseScriptsInParallel(ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IEnumerable<ChangeScriptWithFilePath<DeployChangesMigration>> scripts)
        {
            return _parallelScriptProcessor.ProcessScripts(
                scripts,
                programmableObject => _programmableObjectValidator.ParseAndValidate(programmableObject.FilePath, programmableObject.Script, validationDatabaseInfo, settings)
            );
        }
    }
}

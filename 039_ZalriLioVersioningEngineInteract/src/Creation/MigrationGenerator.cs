/*
 * Creates migration script files on disk. Both methods fetch the saving strategy for the project's
 * ordering setting, ask it for the next file name in the target folder, make sure the folder
 * exists, and have the script writer fill the new file, then return its full path. An empty
 * migration goes to a folder given by the caller. A migration with contents goes to the strategy's
 * default location.
 */
using System.IO;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.Filesystem.Creation;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    internal sealed class MigrationGenerator : IMigrationGenerator
    {
        private readonly IMigrationSavingStrategyFactory _migrationSavingStrategyFactory;
        private readonly IMigrationScriptWriter _migrationScriptWriter;

        public MigrationGenerator(IMigrationSavingStrategyFactory migrationSavingStrategyFactory,
                                  IMigrationScriptWriter migrationScriptWriter)
        {
            _migrationSavingStrategyFactory = migrationSavingStrategyFactory;
            _migrationScriptWriter = migrationScriptWriter;
        }

        public string GenerateEmptyMigration(string saveLocation, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var strategy = _migrationSavingStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);
            // The name is computed before the directory is created, so it reflects the scripts
            // already present in saveLocation.
            var fileName = strategy.GenerateNextMigrationName(saveLocation, projectFileSystemInfo);
            var filePath = Path.Combine(saveLocation, fileName);

            // CreateDirectory does nothing when the folder already exists. It is needed because a
            // strategy's default location can be a version folder that does not exist yet.
            Directory.CreateDirectory(saveLocation);
            // new StreamWriter(path) creates the file or overwrites an existing one. Disposing it
            // flushes and closes the file before the path is returned.
            using (var writer = new StreamWriter(filePath))
            {
                _migrationScriptWriter.WriteEmptyScript(writer, projectFileSystemInfo.DatabaseProjectSettings);
            }

            return filePath;
        }

        public string GenerateNewMigration(string migrationContents, TransactionHandlingMode transactionHandlingMode, ProjectFileSystemInfo projectFileSystemInfo)
        {
            var strategy = _migrationSavingStrategyFactory.GetStrategy(projectFileSystemInfo.DatabaseProjectSettings);
            // The location must be chosen first, because the path-based and semantic-version
            // strategies number scripts from what that folder already contains.
            var saveLocation = strategy.GetDefaultSaveLocationForNewMigration(projectFileSystemInfo);
            var fileName = strategy.GenerateNextMigrationName(saveLocation, projectFileSystemInfo);
            var filePath = Path.Combine(saveLocation, fileName);

            Directory.CreateDirectory(saveLocation);
            using (var writer = new StreamWriter(filePath))
            {
                _migrationScriptWriter.WriteScript(writer, transactionHandlingMode, migrationContents, projectFileSystemInfo.DatabaseProjectSettings);
            }

            return filePath;
        }
    }
}

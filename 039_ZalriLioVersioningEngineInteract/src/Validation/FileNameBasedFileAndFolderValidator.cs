/*
 * Validates projects that use the file-name ordering strategy. It fetches every migration script
 * in the project. When there is at least one script, it requires all of their numeric file-name
 * prefixes to have the same padded length.
 */
using System.Linq;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject.Settings;
using ZalriLio.Versioning.Engine.Core.Filesystem.Scripts;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Validation
{
    internal sealed class FileNameBasedFileAndFolderValidator : IMigrationFileAndFolderValidator
    {
        private readonly IScriptFileRetriever _scriptFileRetriever;
        private readonly IFilePrefixValidator _filePrefixValidator;

        public FileNameBasedFileAndFolderValidator(IScriptFileRetriever scriptFileRetriever, IFilePrefixValidator filePrefixValidator)
        {
            _scriptFileRetriever = scriptFileRetriever;
            _filePrefixValidator = filePrefixValidator;
        }

        public MigrationOrderingStrategy StrategyType => MigrationOrderingStrategy.FileName;

        public void Validate(ProjectFileSystemInfo projectFileSystemInfo)
        {
            var migrationScripts = _scriptFileRetriever.GetMigrationScripts(projectFileSystemInfo).ToList();

            // The prefix validator reads the first script to get the expected length, so an empty
            // list has to return here.
            if (migrationScripts.Count == 0)
            {
                return;
            }

            _filePrefixValidator.ValidateFilePrefixLengthsEqual(migrationScripts);
        }
    }
}

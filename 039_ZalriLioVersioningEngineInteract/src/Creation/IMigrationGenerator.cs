/*
 * Declares creation of migration files, either empty at a chosen save location or built from given
 * contents and a transaction handling mode. Both methods return a string.
 */
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.Creation
{
    public interface IMigrationGenerator
    {
        string GenerateEmptyMigration(string saveLocation, ProjectFileSystemInfo projectFileSystemInfo);

        string GenerateNewMigration(string migrationContents, TransactionHandlingMode transactionHandlingMode,
            ProjectFileSystemInfo projectFileSystemInfo);
    }
}

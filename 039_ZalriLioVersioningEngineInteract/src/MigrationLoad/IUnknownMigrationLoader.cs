/*
 * Loads a single deploy file whose kind is not given up front. The result reaches the caller
 * through migrationCallback as a DeployOnceMigration or through programmableObjectCallback as a
 * DeployChangesMigration. The second method also takes ValidationDatabaseInfo for validation.
 */
using System;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    public interface IUnknownMigrationLoader
    {
        void LoadMigration(string deployFilePath, ProjectFileSystemInfo projectFileSystemInfo, Action<DeployOnceMigration> migrationCallback, Action<DeployChangesMigration> programmableObjectCallback);

        void LoadAndValidateMigration(string deployFilePath, ProjectFileSystemInfo projectFileSystemInfo, ValidationDatabaseInfo validationDatabaseInfo, Action<DeployOnceMigration> migrationCallback, Action<DeployChangesMigration> programmableObjectCallback);
    }
}

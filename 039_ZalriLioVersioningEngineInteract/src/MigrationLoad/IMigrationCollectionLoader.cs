/*
 * Generic contract for reading one kind of script, either migrations or programmable objects, from
 * a project on disk. Each operation has a form that covers all files and a form limited to
 * filesToLoad. The Read methods return plain scripts. The ParseAndValidate methods also take
 * ValidationDatabaseInfo and settings, and return ParsedMigration wrappers around each script.
 */
using System.Collections.Generic;
using ZalriLio.Versioning.Engine.Api.Filesystem;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;

namespace ZalriLio.Versioning.Engine.Interaction.ProjectManipulation.MigrationLoad
{
    public interface IMigrationCollectionLoader<T>
    {
        IReadOnlyCollection<T> ReadAllMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo);

        IReadOnlyCollection<T> ReadMigrationsFromDisk(ProjectFileSystemInfo projectFileSystemInfo,
            IEnumerable<string> filesToLoad);

        IReadOnlyCollection<ParsedMigration<T>> ParseAndValidateAllMigrations(ProjectFileSystemInfo projectFileSystemInfo,
            ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings);

        IReadOnlyCollection<ParsedMigration<T>> ParseAndValidateMigrations(ProjectFileSystemInfo projectFileSystemInfo,
            ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings, IEnumerable<string> filesToLoad);
    }
}

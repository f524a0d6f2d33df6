/*
 * Declares parsing and validating a script of type T into a ParsedMigration<T>, given its file
 * path, validation database info and project settings; ProgrammableObjectValidator implements it
 * for DeployChangesMigration.
 */
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    public interface IChangeScriptValidator<T>
    {
        ParsedMigration<T> ParseAndValidate(string filePath, T script,
            ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings);
    }
}

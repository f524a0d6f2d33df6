/*
 * Turns a deploy-once migration into a parsed migration that is ready to run. Its SQL is parsed
 * for the database's dialect and checked, its metadata condition is parsed, and the script is
 * split into rendered batches. ParseAndValidate passes the file path and display name to the
 * exception handler, which runs the private step that does the work.
 */
using System.Linq;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    internal sealed class MigrationValidator: IChangeScriptValidator<DeployOnceMigration>
    {
        private readonly ISqlValidator _sqlValidator;
        private readonly IScriptBatchRenderer _scriptBatchRenderer;
        private readonly ISqlValidationExceptionHandler _exceptionHandler;
        private readonly ILogger _logger;

        public MigrationValidator(ISqlValidator sqlValidator, IScriptBatchRenderer scriptBatchRenderer, ISqlValidationExceptionHandler exceptionHandler, ILogger logger)
        {
            _sqlValidator = sqlValidator;
            _scriptBatchRenderer = scriptBatchRenderer;
            _exceptionHandler = exceptionHandler;
            _logger = logger;
        }

        public ParsedMigration<DeployOnceMigration> ParseAndValidate(string filePath, DeployOnceMigration script, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings)
        {
            _logger.Detailed(string.Format("Parsing: {0}", script.DisplayName));
            return _exceptionHandler.HandlePossibleException(filePath, script.DisplayName, () => ParseAndValidateSql(script, validationDatabaseInfo, settings));
        }

        private ParsedMigration<DeployOnceMigration> ParseAndValidateSql(DeployOnceMigration migration, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings settings)
        {
            var sqlDsp = validationDatabaseInfo.SqlDsp;
            var script = _sqlValidator.ParseAndValidateSql(migration.Contents.RawSql, sqlDsp);

            // The transaction check applies only when the handling mode is Auto; in any other mode
            // it is skipped.
            if (migration.Metadata.TransactionHandlingMode == TransactionHandlingMode.Auto)
            {
                _sqlValidator.VerifyScriptCanBeRunInTransaction(script);
            }

            _sqlValidator.ConfirmAtLeastOneStatement(script);
            _sqlValidator.CheckDatabaseReferences(script, validationDatabaseInfo, settings);
            // The condition is parsed with the same dialect as the script body.
            _sqlValidator.ParseAndValidateConditionSql(migration.Metadata.Condition, sqlDsp);

            // ToList makes the batches be produced here, inside the exception handler's call,
            // rather than later when a caller enumerates them.
            var batches = _scriptBatchRenderer.RenderBatches(script).ToList();
            return new ParsedMigration<DeployOnceMigration>(migration, batches);
        }
    }
}

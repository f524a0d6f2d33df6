/*
 * Parses and validates a deploy-changes migration's SQL, then renders it into batches, turning
 * parse failures into errors that name the file. ParseAndValidate logs the script name and passes
 * the real work to the injected exception handler as a deferred call. The handler runs it and
 * converts any SqlParsingException into a SqlParsingFileException that carries the file path.
 * Inside, the raw SQL is parsed once, and that single TSqlScript tree is reused for the
 * transaction check, the database reference check and batch rendering. The condition SQL is parsed
 * separately against the same SqlDsp.
 */
using System;
using System.Linq;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.Validation;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    internal sealed class ProgrammableObjectValidator : IChangeScriptValidator<DeployChangesMigration>
    {
        private readonly ISqlValidator _sqlValidator;
        private readonly IScriptBatchRenderer _scriptBatchRenderer;
        private readonly ISqlValidationExceptionHandler _exceptionHandler;
        private readonly ILogger _logger;

        public ProgrammableObjectValidator(ISqlValidator sqlValidator, IScriptBatchRenderer scriptBatchRenderer,
            ISqlValidationExceptionHandler exceptionHandler, ILogger logger)
        {
            _sqlValidator = sqlValidator;
            _scriptBatchRenderer = scriptBatchRenderer;
            _exceptionHandler = exceptionHandler;
            _logger = logger;
        }

        public ParsedMigration<DeployChangesMigration> ParseAndValidate(
            string filePath, DeployChangesMigration script, ValidationDatabaseInfo validationDatabaseInfo,
            DatabaseProjectSettings settings)
        {
            _logger.Detailed($"Parsing: {script.DisplayName}");
            // Every step below runs inside the handler, so a parse failure in the main SQL or in
            // the condition surfaces with filePath attached; filePath is used for nothing else.
            return _exceptionHandler.HandlePossibleException(filePath, script.DisplayName,
                () => ParseAndValidateSql(script, validationDatabaseInfo, settings));
        }

        private ParsedMigration<DeployChangesMigration> ParseAndValidateSql(
            DeployChangesMigration programmableObject, ValidationDatabaseInfo validationDatabaseInfo,
            DatabaseProjectSettings settings)
        {
            SqlDsp sqlDsp = validationDatabaseInfo.SqlDsp;

            var script = _sqlValidator.ParseAndValidateSql(programmableObject.Contents.RawSql, sqlDsp);
            
            // Only TransactionHandlingMode.Auto triggers the transaction check; every other mode
            // skips it.
            var verifyScriptCanBeRunInTransaction = programmableObject.Metadata.TransactionHandlingMode == TransactionHandlingMode.Auto;
            
            if (verifyScriptCanBeRunInTransaction)
            {
                _sqlValidator.VerifyScriptCanBeRunInTransaction(script);
            }

            _sqlValidator.CheckDatabaseReferences(script, validationDatabaseInfo, settings);
            _sqlValidator.ParseAndValidateConditionSql(programmableObject.Metadata.Condition, sqlDsp);

            // ToList forces rendering now, so any exception from the renderer is raised inside the
            // exception handler rather than later, when a caller enumerates the batches.
            var batches = _scriptBatchRenderer.RenderBatches(script).ToList();

            return new ParsedMigration<DeployChangesMigration>(programmableObject, batches);
        }
    }

    /// <summary>
    /// Catches only the SqlParsingException from the Parsing namespace; all other exceptions pass
    /// through unchanged. The new exception keeps the original as its inner exception and puts its
    /// message on a new line after the script's display name.
    /// </summary>
    internal sealed class SqlValidationExceptionHandler : ISqlValidationExceptionHandler
    {
        public T HandlePossibleException<T>(string filePath, string displayName, Func<T> action)
        {
            try
            {
                return action();
            }
            catch (ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing.SqlParsingException ex)
            {
                throw new SqlParsingFileException(
                    $"Failed to validate migration script {displayName}:{Environment.NewLine}{ex.Message}", ex,
                    filePath);
            }
        }
    }
}

/*
 * Checks a temporary script of a given type before it is run: the SQL is parsed for the requested
 * dialect, checked to be runnable inside a transaction, and required to hold at least one
 * statement. A parse failure from any of these steps is rewrapped as a VersioningEngineException
 * that names the script type.
 */
using System;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.Exceptions;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation
{
    internal sealed class AdHocScriptValidator: IAdHocScriptValidator
    {
        private readonly ISqlValidator _sqlValidator;
        private readonly ILogger _logger;

        public AdHocScriptValidator(ISqlValidator sqlValidator, ILogger logger)
        {
            _sqlValidator = sqlValidator;
            _logger = logger;
        }

        public void Validate(string sql, SqlDsp sqlDsp, string scriptType)
        {
            _logger.Detailed(string.Format("Parsing temporary {0} script", scriptType));
            HandlePossibleException(scriptType, () =>
            {
                var script = _sqlValidator.ParseAndValidateSql(sql, sqlDsp);
                _sqlValidator.VerifyScriptCanBeRunInTransaction(script);
                _sqlValidator.ConfirmAtLeastOneStatement(script);
                return script;
            });
        }

        /// <summary>
        /// Only SqlParsingException is translated, with its message placed on a new line after the
        /// header. Any other exception passes through unchanged, and the value the action returns
        /// is discarded.
        /// </summary>
        private static void HandlePossibleException<T>(string scriptType, Func<T> action)
        {
            try
            {
                action.Invoke();
            }
            catch (SqlParsingException spe)
            {
                throw new VersioningEngineException(string.Format("Failed to validate temporary {0} script:{1}{2}", scriptType, Environment.NewLine, spe.Message));
            }
        }
    }
}

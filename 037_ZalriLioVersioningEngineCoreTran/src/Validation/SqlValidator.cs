/*
 * Puts several separate T-SQL checks behind one interface, passing parsing to the injected script
 * parser and each check to its own validator. ParseAndValidateSql is the only method that both
 * parses and validates. The other checks take a script that has already been parsed, so callers
 * parse first and then run the checks they need. Every failure surfaces as an exception rather
 * than as a return value.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Parsing;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    internal sealed class SqlValidator : ISqlValidator
    {
        private readonly IDefaultConstraintValidator _defaultConstraintValidator;
        private readonly IDatabaseReferenceValidator _databaseReferenceValidator;
        private readonly IUseStatementValidator _useStatementValidator;
        private readonly ITransactionalStatementValidator _transactionalStatementValidator;
        private readonly ITransactSqlScriptParser _transactSqlScriptParser;

        public SqlValidator(ITransactSqlScriptParser transactSqlScriptParser,
            ITransactionalStatementValidator transactionalStatementValidator,
            IDefaultConstraintValidator defaultConstraintValidator,
            IDatabaseReferenceValidator databaseReferenceValidator,
            IUseStatementValidator useStatementValidator)
        {
            _transactSqlScriptParser = transactSqlScriptParser;
            _transactionalStatementValidator = transactionalStatementValidator;
            _defaultConstraintValidator = defaultConstraintValidator;
            _databaseReferenceValidator = databaseReferenceValidator;
            _useStatementValidator = useStatementValidator;
        }

        /// <summary>
        /// Parsing runs first, so parser errors appear before the constraint-name check. A script
        /// with an unnamed constraint throws and is never returned.
        /// </summary>
        public TSqlScript ParseAndValidateSql(string sql, SqlDsp sqlDsp)
        {
            var script = _transactSqlScriptParser.ParseScript(sql, sqlDsp);
            _defaultConstraintValidator.ThrowIfInvalid(script);
            return script;
        }

        /// <summary>
        /// Condition SQL is only parsed; no validator is run on it.
        /// </summary>
        public BooleanExpression ParseAndValidateConditionSql(string conditionSql, SqlDsp sqlDsp)
        {
            return _transactSqlScriptParser.ParseConditionSql(conditionSql, sqlDsp);
        }

        public void VerifyScriptCanBeRunInTransaction(TSqlScript script)
        {
            _transactionalStatementValidator.ValidateTransactionalStatements(script);
        }

        /// <summary>
        /// Only the first batch is inspected: the script throws if there are no batches or if the
        /// first batch has no statements.
        /// </summary>
        public void ConfirmAtLeastOneStatement(TSqlScript script)
        {
            var batches = script.Batches;
            if (batches.Count == 0 || batches[0].Statements.Count == 0)
                throw new SqlParsingException("This script is empty. Please provide one or more T-SQL statements prior to build.");
        }

        /// <summary>
        /// A project setting can switch off the three-part-name check, but the USE-statement check
        /// against the target database name always runs.
        /// </summary>
        public void CheckDatabaseReferences(TSqlScript script, ValidationDatabaseInfo validationDatabaseInfo, DatabaseProjectSettings databaseProjectSettings)
        {
            if (!databaseProjectSettings.BuildOptionSkipThreePartNameCheck)
            {
                _databaseReferenceValidator.Validate(validationDatabaseInfo.TargetDatabaseName, script);
            }
            _useStatementValidator.Validate(validationDatabaseInfo.TargetDatabaseName, script);
        }
    }
}

/*
 * Declares the SQL checks used by change-script validation. It parses script text and condition
 * text against a SqlDsp, and it checks an already parsed TSqlScript. ProgrammableObjectValidator
 * calls the script parse first and passes the resulting tree to the later checks.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;
using ZalriLio.Versioning.Engine.Api.VersioningProject;
using ZalriLio.Versioning.Engine.Core.TransactSqlValidation.ChangeScriptValidation;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public interface ISqlValidator
    {
        TSqlScript ParseAndValidateSql(string sql, SqlDsp sqlDsp);
        BooleanExpression ParseAndValidateConditionSql(string conditionSql, SqlDsp sqlDsp);
        void VerifyScriptCanBeRunInTransaction(TSqlScript script);
        void ConfirmAtLeastOneStatement(TSqlScript script);
        void CheckDatabaseReferences(TSqlScript script, ValidationDatabaseInfo validationDatabaseInfo,
            DatabaseProjectSettings databaseProjectSettings);
    }
}

/*
 * Immutable pair of target database name and SQL dialect passed to validation; MigrationValidator
 * reads SqlDsp to choose the parser dialect.
 */
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Validation
{
    public sealed class ValidationDatabaseInfo
    {
        public string TargetDatabaseName { get; }
        public SqlDsp SqlDsp { get; }

        public ValidationDatabaseInfo(string targetDatabaseName, SqlDsp sqlDsp)
        {
            TargetDatabaseName = targetDatabaseName;
            SqlDsp = sqlDsp;
        }
    }
}

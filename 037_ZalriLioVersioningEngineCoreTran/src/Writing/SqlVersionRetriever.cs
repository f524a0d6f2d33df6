/*
 * Implements ISqlVersionRetriever, which ScriptGeneratorFactory consults to set a generator's
 * SqlVersion. It converts the SqlDsp target enum into ScriptDom's SqlVersion.
 */
using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    public sealed class SqlVersionRetriever : ISqlVersionRetriever
    {
        /// <summary>
        /// Maps each SqlDsp to its parser version; SqlAzure shares Sql140 with SQL Server 2017,
        /// and unlisted values throw.
        /// </summary>
        public SqlVersion GetSqlVersion(SqlDsp sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDsp.Sql100:
                    return SqlVersion.Sql100;
                case SqlDsp.Sql110:
                    return SqlVersion.Sql110;
                case SqlDsp.Sql120:
                    return SqlVersion.Sql120;
                case SqlDsp.Sql130:
                    return SqlVersion.Sql130;
                case SqlDsp.Sql140:
                // Falls through to the Sql140 case, so Azure targets parse and generate with SQL
                // Server 2017 syntax.
                case SqlDsp.SqlAzure:
                    return SqlVersion.Sql140;
                default:
                    // SqlDsp values with no matching case, including numbers cast to the enum,
                    // reach this branch.
                    throw new SqlDspUnsupportedException(string.Format("Unknown DSP ({0}).", sqlDsp));
            }
        }
    }
}

using Microsoft.SqlServer.TransactSql.ScriptDom;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Engine.Core.TransactSqlValidation.Writing
{
    public sealed class SqlVersionRetriever : ISqlVersionRetriever
    {
        /// <summary>
        /// Maps each SqlDsp to its parser version; SqlOnDemand shares Sql140 with SQL Server 2017,
        /// and unlisted values throw.
        /// </summary>
        public SqlVersion GetSqlVersion(SqlDsp sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDsp.SqlServer2008:
                    return SqlVersion.Sql100;
                case SqlDsp.SqlServer2012:
                    return SqlVersion.Sql110;
                case SqlDsp.SqlServer2014:
                    return SqlVersion.Sql120;
                case SqlDsp.SqlServer2016:
                    return SqlVersion.Sql130;
                case SqlDsp.SqlServer2017:
                case SqlDsp.SqlOnDemand:
                    return SqlVersion.Sql140;
                default:
                    throw new SqlDspUnsupportedException(string.Format("Unknown DSP ({0}).", sqlDsp));
            }
        }
    }
}

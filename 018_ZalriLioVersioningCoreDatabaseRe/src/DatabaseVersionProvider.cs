using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public static class DatabaseVersionProvider
    {
        /// <summary>
        /// Returns the major version number as text for the metadata file. Default is treated the
        /// same as Sql2017, and unmapped values give "Unknown".
        /// </summary>
        public static string GetVersionFromSqlDsp(SqlDsp sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDsp.Sql2008:
                    return "10";
                case SqlDsp.Sql2012:
                    return "11";
                case SqlDsp.Sql2014:
                    return "12";
                case SqlDsp.Sql2016:
                    return "13";

                case SqlDsp.Sql2017:
                case SqlDsp.Default:
                    return "14";

                default:
                    return "Unknown";
            }
        }
    }
}

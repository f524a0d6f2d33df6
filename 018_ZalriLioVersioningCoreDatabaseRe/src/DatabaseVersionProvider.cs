using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public static class DatabaseVersionProvider
    {
        /// <summary>
        /// Returns the major version number as text for the metadata file. Unmapped values give
        /// "Unknown".
        /// </summary>
        public static string GetVersionFromSqlDsp(SqlDsp sqlDsp)
        {
            switch (sqlDsp)
            {
                case SqlDsp.Sql100:
                    return "10";
                case SqlDsp.Sql110:
                    return "11";
                case SqlDsp.Sql120:
                    return "12";
                case SqlDsp.Sql130:
                    return "13";

                case SqlDsp.Sql140:
                    return "14";

                default:
                    return "Unknown";
            }
        }
    }
}

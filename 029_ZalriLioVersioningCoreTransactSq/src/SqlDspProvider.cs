/*
 * Converts between SqlDsp values and the schema provider names held in project files, in both
 * directions, throwing on any name or value it does not know.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.TransactSql
{
    public static class SqlDspProvider
    {
        private static readonly IDictionary<SqlDsp, string> SqlDspToProviderMap = new Dictionary<SqlDsp, string>
            {
                {SqlDsp.SqlAzure, "Microsoft.Data.Tools.Schema.Sql.SqlAzureV12DatabaseSchemaProvider"},
                {SqlDsp.Sql140, "Microsoft.Data.Tools.Schema.Sql.Sql140DatabaseSchemaProvider"},
                {SqlDsp.Sql130, "Microsoft.Data.Tools.Schema.Sql.Sql130DatabaseSchemaProvider"},
                {SqlDsp.Sql120, "Microsoft.Data.Tools.Schema.Sql.Sql120DatabaseSchemaProvider"},
                {SqlDsp.Sql110, "Microsoft.Data.Tools.Schema.Sql.Sql110DatabaseSchemaProvider"},
                {SqlDsp.Sql100, "Microsoft.Data.Tools.Schema.Sql.Sql100DatabaseSchemaProvider"},
            };

        /// <summary>
        /// Accepted only when reading: an older Azure provider name still maps to SqlAzure, but
        /// writing SqlAzure back always produces the V12 name from the map above.
        /// </summary>
        private static readonly IDictionary<string, SqlDsp> BackwardsCompatibilitySqlDspToProviderMap = new Dictionary<string, SqlDsp>
            {
                {"Microsoft.Data.Tools.Schema.Sql.SqlAzureDatabaseSchemaProvider", SqlDsp.SqlAzure},
            };

        /// <summary>
        /// Built by inverting the forward map and appending the legacy entries; Union drops only
        /// identical pairs, so a provider name mapped to two different SqlDsp values would make
        /// ToDictionary throw while the class initialises.
        /// </summary>
        private static readonly IDictionary<string, SqlDsp> ProviderToSqlDspMap = SqlDspToProviderMap.ToDictionary(x => x.Value, x => x.Key).Union(BackwardsCompatibilitySqlDspToProviderMap).ToDictionary(x => x.Key, x=>x.Value);

        /// <summary>
        /// Matching uses the default ordinal, case-sensitive string comparison, so a name differing
        /// only in case is rejected; a null name makes the dictionary throw ArgumentNullException
        /// instead of the custom exception.
        /// </summary>
        public static SqlDsp GetSqlDspFromSchemaProviderName(string schemaProvider)
        {
            if (ProviderToSqlDspMap.ContainsKey(schemaProvider))
            {
                return ProviderToSqlDspMap[schemaProvider];
            }

            throw new SqlDspUnsupportedException(string.Format("ReadyRoll does not support the DSP set in the .sqlproj file ({0}).", schemaProvider));
        }

        /// <summary>
        /// A SqlDsp with no entry in the forward map throws KeyNotFoundException from the indexer.
        /// </summary>
        public static string GetSchemaProviderNameFromSqlDsp(SqlDsp dsp) => SqlDspToProviderMap[dsp];
    }
}

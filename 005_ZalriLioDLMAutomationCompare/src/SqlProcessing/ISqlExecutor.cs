/*
 * Contract for running SQL: non-queries with optional parameters, scripts as one string or as
 * batches with a log callback, and readers mapped to a result.
 */
using System.Collections.Generic;
using System.Data;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Sql;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    public interface ISqlExecutor
    {
        void ExecuteNonQuery (IHaveConnectionString connectionString, string sql, int commandTimeout);

        void ExecuteNonQuery (IHaveConnectionString connectionString,
            string sql,
            IDictionary<string, object> parameters,
            int commandTimeout);

        /// <summary>
        /// Takes batches that are already split, in the same IReadOnlyList&lt;string&gt; type that
        /// ISqlUpdateScriptParser.Parse returns.
        /// </summary>
        void ApplySqlScript (DatabaseConnection dbConnection,
            IReadOnlyList<string> sqlBatches,
            int commandTimeout,
            System.Action<string> logAction);

        void ApplySqlScript (DatabaseConnection dbConnection, string sql, int commandTimeout, System.Action<string> logAction);

        /// <summary>
        /// The caller's readerAction turns the IDataReader into the returned T.
        /// </summary>
        T ExecuteReader<T> (DatabaseConnection dbConnection, string sql, int commandTimeout, System.Func<IDataReader, T> readerAction);
    }
}

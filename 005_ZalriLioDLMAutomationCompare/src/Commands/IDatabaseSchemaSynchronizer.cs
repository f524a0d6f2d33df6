/*
 * Contract for syncing a target database with a schema source and returning the sync result.
 */
using ZalriLio.DLMAutomation.Compare.Domain;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared.Domain;

namespace ZalriLio.DLMAutomation.Compare.Commands
{
    public interface IDatabaseSchemaSynchronizer
    {
        /// <summary>
        /// Also takes a filter path and compare options as strings, an isolation level, flags to
        /// ignore static data, additional objects or parser errors, an abort warning level and a
        /// batch timeout.
        /// </summary>
        DatabaseSyncResult SyncSchema (ISchemaSource schemaSource,
            DatabaseConnection target,
            string filterPath,
            string sqlCompareOptions,
            TransactionIsolationLevel transactionIsolationLevel,
            bool ignoreStaticData,
            bool ignoreAdditional,
            WarningSeverity abortOnWarningLevel,
            int queryBatchTimeout,
            bool ignoreParserErrors);
    }
}

/*
 * Contract for logging a batched SQL run: ongoing progress, per-batch start and end times with
 * batch index and count, and completion for a target database.
 */
using System;
using ZalriLio.DLMAutomation.Compare.SchemaSources;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    public interface ISqlExecutorLogger
    {
        void Ongoing (int batchIndex, int numBatches, DatabaseConnection targetDatabase);

        void Start (TimeSpan startTime, int batchIndex, int numBatches, string batchSql);

        void End (TimeSpan endTime, int batchIndex, int numBatches);

        void Completed (DatabaseConnection targetDatabase);
    }
}

/*
 * Turns batch execution events into log output: a progress entry before each batch and one on
 * completion, plus debug lines with elapsed times at each batch's start and end. Batch indexes
 * arrive zero-based and are shown one-based.
 */
using System;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    internal class SqlExecutorLogger : ISqlExecutorLogger
    {
        private readonly ILog _log;

        public SqlExecutorLogger(ILog log)
        {
            Guard.ArgumentNotNull(log, nameof(log));
            _log = log;
        }

        public void Ongoing(int batchIndex, int numBatches, DatabaseConnection targetDatabase)
        {
            // Integer division rounds down, and progress is reported before the batch runs: index
            // 2 of 8 gives 25 percent, shown as 'batch 3 of 8'. ExecuteBatches calls this only
            // inside its loop, where numBatches is at least 1.
            var percentage = (batchIndex*100)/numBatches;
            var progressMessage = string.Format("Executing batch {0} of {1}", batchIndex + 1, numBatches);
            LogProgress(percentage, progressMessage, targetDatabase);
        }

        /// <summary>
        /// startTime is the offset from the start of the script, not a clock time.
        /// </summary>
        public void Start(TimeSpan startTime, int batchIndex, int numBatches, string batchSql)
        {
            var timeSinceScriptStarted = FormatTimeSpan(startTime);
            var debugMessage = string.Format(
                "Starting batch {0} of {1} ({2} since script started): {3}", batchIndex + 1, numBatches,
                timeSinceScriptStarted, batchSql);
            _log.Debug(debugMessage);
        }

        /// <summary>
        /// endTime is the duration of this batch alone, not a clock time.
        /// </summary>
        public void End(TimeSpan endTime, int batchIndex, int numBatches)
        {
            var timeSpentOnBatch = FormatTimeSpan(endTime);
            var debugMessage = string.Format("Finished batch {0} of {1} (batch took {2})",
                                             batchIndex + 1, numBatches, timeSpentOnBatch);
            _log.Debug(debugMessage);
        }

        private static string FormatTimeSpan(TimeSpan timeSpan)
        {
            // Example: 1.5 seconds prints as '1.500 seconds', and 42 milliseconds keeps the
            // leading zero as '0.042 seconds'.
            return timeSpan.TotalSeconds.ToString("#0.000' seconds'");
        }

        public void Completed(DatabaseConnection targetDatabase)
        {
            // Reports 100 percent no matter how many batches ran or failed.
            LogProgress(100, "Progress completed", targetDatabase);
        }

        private void LogProgress(int percentage, string progressMessage, DatabaseConnection targetDatabase)
        {
            var progressAction = string.Format("Applying update to {0}", targetDatabase.Description);
            _log.Progress(progressAction, progressMessage, percentage);
        }
    }
}

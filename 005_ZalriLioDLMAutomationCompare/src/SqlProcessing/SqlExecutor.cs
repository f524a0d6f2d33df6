/*
 * Runs SQL through connections from the injected factory in two modes. Single statements, either a
 * non-query with optional parameters or a reader, each open their own connection and map
 * SqlException numbers to specific terminating errors. Scripts are split into batches by the
 * parser and run in order on one connection and one reused command. A failing batch is logged and
 * recorded, and the run moves on; after the loop, the first recorded error is raised as one
 * terminating error. Progress and timings go to the executor logger, which receives a completion
 * call whether or not the script succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.OS;
using ZalriLio.DLMAutomation.Shared.Sql;
using ZalriLio.Shared.OSAbstractions.Time;

namespace ZalriLio.DLMAutomation.Compare.SqlProcessing
{
    internal class SqlExecutor : ISqlExecutor
    {
        /// <summary>
        /// SQL Server error numbers compared with SqlException.Number in WithSqlCommand to choose a
        /// specific error.
        /// </summary>
        private const int ClrNotEnabledErrorNumber = 6263;
        private const int CouldNotFindStoredProcedureNumber = 2812;
        private readonly ILog _log;
        private readonly IClock _clock;
        private readonly IDbConnectionFactory _dbConnectionFactory;
        private readonly ISqlUpdateScriptParser _sqlUpdateScriptParser;
        private readonly ISqlExecutorLogger _sqlExecutorLogger;

        public SqlExecutor(ILog log, IClock clock, IDbConnectionFactory dbConnectionFactory, ISqlUpdateScriptParser sqlUpdateScriptParser, ISqlExecutorLogger sqlExecutorLogger)
        {
            Guard.ArgumentNotNull(log, nameof(log));
            Guard.ArgumentNotNull(clock, nameof(clock));
            Guard.ArgumentNotNull(dbConnectionFactory, nameof(dbConnectionFactory));
            Guard.ArgumentNotNull(sqlUpdateScriptParser, nameof(sqlUpdateScriptParser));
            Guard.ArgumentNotNull(sqlExecutorLogger, nameof(sqlExecutorLogger));
            _log = log;
            _clock = clock;
            _dbConnectionFactory = dbConnectionFactory;
            _sqlUpdateScriptParser = sqlUpdateScriptParser;
            _sqlExecutorLogger = sqlExecutorLogger;
        }

        public void ExecuteNonQuery(IHaveConnectionString connectionString, string sql, int commandTimeout)
        {
            // Passes an empty dictionary, so the command carries no parameters.
            ExecuteNonQuery(connectionString, sql, new Dictionary<string, object>(), commandTimeout);
        }

        public void ExecuteNonQuery(IHaveConnectionString connectionString, string sql,
                                    IDictionary<string, object> parameters, int commandTimeout)
        {
            WithSqlCommand(connectionString, sql, commandTimeout, command =>
            {
                // Each entry becomes one command parameter named exactly by its key, so the key
                // has to match the placeholder written in the SQL text, e.g. key '@id' for '@id'.
                foreach (var param in parameters)
                {
                    var p = command.CreateParameter();
                    p.ParameterName = param.Key;
                    p.Value = param.Value;
                    command.Parameters.Add(p);
                }
                // The affected-row count returned here flows back through WithSqlCommand and is
                // discarded by ExecuteNonQuery.
                return command.ExecuteNonQuery();
            });
        }

        public T ExecuteReader<T>(DatabaseConnection dbConnection, string sql, int commandTimeout, Func<IDataReader, T> readerAction)
        {
            return WithSqlCommand(dbConnection, sql, commandTimeout, x =>
            {
                // The reader is disposed as soon as readerAction returns, so the callback must
                // read everything it needs and must not return the reader or anything that reads
                // from it later.
                using (var dataReader = x.ExecuteReader())
                {
                    return readerAction.Invoke(dataReader);
                }
            });
        }

        public void ApplySqlScript(DatabaseConnection targetDatabase, string sql, int commandTimeout,
                                   Action<string> logAction)
        {
            // Syntax errors surface from the parser as terminating errors, so no batch runs if the
            // script cannot be split.
            var sqlBatches = _sqlUpdateScriptParser.Parse(sql);
            ApplySqlScript(targetDatabase, sqlBatches, commandTimeout, logAction);
        }

        public void ApplySqlScript(DatabaseConnection targetDatabase, IReadOnlyList<string> sqlBatches,
                                   int commandTimeout,
                                   Action<string> logAction)
        {
            try
            {
                // A single connection serves every batch; logAction is handed to the factory in
                // the place where WithSqlCommand passes its info-message logger.
                using (var connection = _dbConnectionFactory.OpenConnection(targetDatabase.ConnectionString.UnmaskedValue,
                                                                            logAction))
                {
                    var batchErrors = ExecuteBatches(connection, sqlBatches, targetDatabase, commandTimeout);
                    // Runs only after all batches have been attempted, so one terminating error
                    // covers every batch failure.
                    ThrowTerminatingExceptionOnBatchErrors(batchErrors, targetDatabase);
                }
            }
            catch (SqlException ex)
            {
                // Catches SqlException from opening the connection or from outside the per-batch
                // handler; the terminating error built from batch failures is not a SqlException
                // and passes through unchanged.
                throw TerminatingException.New(CoreErrors.SqlScriptExecutionError, ex, targetDatabase, ex.Message);
            }
            finally
            {
                // Runs on success and on failure alike, so the progress display always ends at 100
                // percent.
                _sqlExecutorLogger.Completed(targetDatabase);
            }
        }

        private IList<SqlException> ExecuteBatches(IDbConnection connection, IReadOnlyList<string> batches,
                                                   DatabaseConnection targetDatabase, int commandTimeout)
        {
            // Taken once, so each batch's start is logged as an offset from the start of the
            // script.
            var scriptStartTime = _clock.GetUtcTime();
            var batchErrors = new List<SqlException>();
            using (var command = connection.CreateCommand())
            {
                // The same command object is reused for every batch and only CommandText changes;
                // unlike WithSqlCommand, a negative timeout is not clamped here.
                command.CommandTimeout = commandTimeout;
                var numBatches = batches.Count;
                for (var i = 0; i < numBatches; ++i)
                {
                    var sql = batches[i];
                    command.CommandText = sql;
                    try
                    {
                        // Checked before each batch: once the connection is no longer open, the
                        // remaining batches are skipped with a warning and the errors collected so
                        // far are still returned, e.g. with 5 batches and a dropped connection
                        // during the 2nd, batches 3 to 5 never run.
                        if (connection.State != ConnectionState.Open)
                        {
                            _log.Warning(string.Format("Aborting the script as the connection to {0} is no longer valid.", targetDatabase.Description));
                            break;
                        }
                        _sqlExecutorLogger.Ongoing(i, numBatches, targetDatabase);
                        ExecuteCommand(scriptStartTime, i, numBatches, command);
                    }
                    catch (SqlException ex)
                    {
                        // Only SqlException is absorbed: the failing SQL is logged and the loop
                        // continues with the next batch. Any other exception leaves the loop and
                        // this method.
                        _log.Warning(
                            string.Format("The error '{0}' occurred when executing the following SQL:{1}{2}", ex.Message,
                                          Environment.NewLine, sql));
                        batchErrors.Add(ex);
                    }
                }
            }
            return batchErrors;
        }

        private void ExecuteCommand(DateTimeOffset scriptStartTime, int batchIndex, int numBatches, IDbCommand command)
        {
            // The end time is taken in finally, so a failing batch still logs its duration before
            // the exception reaches ExecuteBatches.
            var executingBatchTime = _clock.GetUtcTime();
            _sqlExecutorLogger.Start(executingBatchTime - scriptStartTime, batchIndex, numBatches,
                                     command.CommandText);
            try
            {
                command.ExecuteNonQuery();
            }
            finally
            {
                var endBatchTime = _clock.GetUtcTime();
                _sqlExecutorLogger.End(endBatchTime - executingBatchTime, batchIndex, numBatches);
            }
        }

        private void ThrowTerminatingExceptionOnBatchErrors(IList<SqlException> batchErrors,
                                                            DatabaseConnection targetDatabase)
        {
            // An empty list means every attempted batch succeeded, so nothing is thrown.
            if (!batchErrors.Any())
                return;

            var firstBatchError = batchErrors.First();
            // Example: with three failures the message reads '3 batches failed. The first error is
            // ...', and the first SqlException becomes the inner exception.
            var errorMessage = batchErrors.Count == 1
                ? firstBatchError.Message
                : string.Format("{0} batches failed. The first error is '{1}'.", batchErrors.Count,
                                firstBatchError.Message);

            throw TerminatingException.New(CoreErrors.SqlScriptExecutionError, firstBatchError, targetDatabase,
                                           errorMessage);
        }

        private T WithSqlCommand<T>(IHaveConnectionString connectionString, string sql, int timeout,
                                    Func<IDbCommand, T> func)
        {
            try
            {
                using (var connection = _dbConnectionFactory.OpenConnection(connectionString.ConnectionString.UnmaskedValue, infoMessage => _log.Debug(infoMessage)))
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // A negative timeout becomes 0, which SqlCommand treats as no time limit.
                    command.CommandTimeout = timeout < 0 ? 0 : timeout;
                    return func(command);
                }
            }
            catch (SqlException ex)
            {
                // Order matters: connection failures are checked first, then the CLR-disabled and
                // missing-stored-procedure numbers; any other number becomes a generic execution
                // error. Only SqlException is mapped here, and other exceptions propagate
                // unchanged.
                if (IsFailureConnectingToDatabase(ex))
                {
                    throw TerminatingException.New(CoreErrors.GenericDbConnectionSqlException, ex,
                                                   null, connectionString.ToString(), ex.Message);
                }
                if (ex.Number == ClrNotEnabledErrorNumber)
                    throw TerminatingException.New(ZalriLioToolErrors.ClrNotEnabled, ex, connectionString,
                                                   connectionString.ServerInstance);
                if (ex.Number == CouldNotFindStoredProcedureNumber)
                    throw TerminatingException.New(ZalriLioToolErrors.StoredProcedureNotFound, ex,
                                                   connectionString, ex.Message);
                throw TerminatingException.New(CoreErrors.SqlExecutionError, ex, null, ex.Message);
            }
        }

        private static bool IsFailureConnectingToDatabase(SqlException sqlException)
        {
            // Compares the exception's Number with a fixed list of codes treated as connection
            // failures; any number outside the list falls through to the other checks in
            // WithSqlCommand.
            return
                new[] {-2, -1, 2, 5, 53, 64, 67, 233, 1326, 3906, 4060, 10061, 17142, 17892, 18452, 18456, 18470, 18486, 18488}
                    .Contains(sqlException.Number);
        }
    }
}

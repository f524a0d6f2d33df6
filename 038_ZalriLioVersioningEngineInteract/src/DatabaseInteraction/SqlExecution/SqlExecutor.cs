/*
 * Runs one scalar query per call on a new connection and disposes the connection afterwards.
 * Before running, it logs the operation name and the SQL text at debug level. The bool and int
 * variants go through the object variant, so all three handle DBNull the same way.
 */
using System;
using System.Data.SqlClient;
using log4net;

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.SqlExecution
{
    internal sealed class SqlExecutor : ISqlExecutor
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlExecutor));

        /// <summary>
        /// DBNull comes back as null.
        /// </summary>
        public object ExecuteScalarReturnObject(string operationName, string sql, string connectionString)
        {
            Log.Debug($"{operationName}: {sql}");
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                connection.Open();
                var result = command.ExecuteScalar();
                return result is DBNull ? null : result;
            }
        }

        public bool ExecuteScalarReturnBool(string operationName, string sql, string connectionString)
        {
            // A NULL result arrives here as null, and Convert.ToBoolean turns that into false
            // instead of throwing.
            return Convert.ToBoolean(ExecuteScalarReturnObject(operationName, sql, connectionString));
        }

        public int ExecuteScalarReturnInt32(string operationName, string sql, string connectionString)
        {
            // A NULL result likewise becomes 0. A value that Convert cannot turn into an int
            // throws.
            return Convert.ToInt32(ExecuteScalarReturnObject(operationName, sql, connectionString));
        }
    }
}

namespace ZalriLio.Versioning.Engine.Core.DatabaseInteraction.SqlExecution
{
    /// <summary>
    /// Runs one query against a connection string and returns its first value; the operation name
    /// is used in the log.
    /// </summary>
    public interface ISqlExecutor
    {
        object ExecuteScalarReturnObject(string operationName, string sql, string connectionString);

        bool ExecuteScalarReturnBool(string operationName, string sql, string connectionString);

        int ExecuteScalarReturnInt32(string operationName, string sql, string connectionString);
    }
}

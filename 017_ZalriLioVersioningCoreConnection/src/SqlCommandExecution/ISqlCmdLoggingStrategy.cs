namespace ZalriLio.Versioning.Core.SqlCommandExecution.Logging
{
    /// <summary>
    /// Where the output of a SQLCMD-mode script goes: PRINT and server messages, and errors.
    /// </summary>
    public interface ISqlCmdLoggingStrategy
    {
        void Info(string message);

        void Error(string message);
    }
}

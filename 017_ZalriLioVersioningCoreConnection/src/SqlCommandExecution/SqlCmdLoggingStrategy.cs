/*
 * Forwards script info and error messages unchanged to the engine's ILogger, which the container
 * injects, so executor output ends up in the same log as the rest of the build.
 */
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.SqlCommandExecution.Logging
{
    /// <summary>
    /// Sends script output to the engine's logger.
    /// </summary>
    internal sealed class SqlCmdLoggingStrategy : ISqlCmdLoggingStrategy
    {
        private readonly ILogger _logger;

        public SqlCmdLoggingStrategy(ILogger logger)
        {
            _logger = logger;
        }

        public void Info(string message)
        {
            _logger.Info(message);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }
    }
}

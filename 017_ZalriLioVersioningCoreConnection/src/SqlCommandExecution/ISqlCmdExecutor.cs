using System.IO;
using System.Threading;
using ZalriLio.Versioning.Core.Connections;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;

namespace ZalriLio.Versioning.Core.SqlCommandExecution
{
    /// <summary>
    /// Runs a SQLCMD-mode script (GO batches, :setvar, :r and $(variables)) against a server.
    /// $(DatabaseName) starts as the connection's database; :r paths are relative to the
    /// project folder. Failures come back as DeploymentException.
    /// </summary>
    public interface ISqlCmdExecutor
    {
        void ExecuteSqlCmdScript(DatabaseConnectionInfo connection, string projectFolderPath, FileInfo scriptFile, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy);

        void ExecuteSqlCmdScript(DatabaseConnectionInfo connection, string projectFolderPath, string script, CancellationToken cancellationToken, ISqlCmdLoggingStrategy loggingStrategy);
    }
}

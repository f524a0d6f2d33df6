/*
 * Deploys a project by handing its deploy script file to the SQLCMD executor, with the project
 * root folder as the base for :r paths, after announcing the script and target on the build
 * output. Any exception, cancellation included, is reported through
 * IBuildOutput.UnexpectedException and turned into a failed TaskResult instead of leaving Execute.
 */
using System;
using System.IO;
using System.Threading;
using ZalriLio.Versioning.Core.SqlCommandExecution;
using ZalriLio.Versioning.Core.SqlCommandExecution.Logging;
using ZalriLio.Versioning.Engine.Api;

namespace ZalriLio.Versioning.Core.BuildExecution.Deploying
{
    /// <summary>
    /// Runs the deploy script on the project's target; a failure is logged and ends in an
    /// unsuccessful result.
    /// </summary>
    internal sealed class DeployTaskPerformer : ITaskPerformer<DeployTaskRequest, TaskResult>
    {
        private readonly ISqlCmdExecutor _sqlCmdExecutor;
        private readonly ISqlCmdLoggingStrategy _sqlCmdLoggingStrategy;
        private readonly IBuildOutput _buildOutput;

        public DeployTaskPerformer(ISqlCmdExecutor sqlCmdExecutor, ISqlCmdLoggingStrategy sqlCmdLoggingStrategy, IBuildOutput buildOutput)
        {
            _sqlCmdExecutor = sqlCmdExecutor;
            _sqlCmdLoggingStrategy = sqlCmdLoggingStrategy;
            _buildOutput = buildOutput;
        }

        public TaskResult Execute(DeployTaskRequest request, CancellationToken cancellationToken)
        {
            var databaseProject = request.DatabaseProject;
            try
            {
                _buildOutput.Info($"Deploying '{request.DeployScriptFile}' to [{request.DatabaseName}]...");
                // The connection comes from the project's SandboxDatabaseProperties, not from the
                // request's ConnectionString. The request's DatabaseName only appears in the
                // message above.
                _sqlCmdExecutor.ExecuteSqlCmdScript(databaseProject.SandboxDatabaseProperties, databaseProject.ProjectRootFolder.FullName,
                    new FileInfo(request.DeployScriptFile), cancellationToken, _sqlCmdLoggingStrategy);
                return new TaskResult { Succeeded = true };
            }
            catch (Exception e)
            {
                _buildOutput.UnexpectedException(e.Message, e, request.DeployScriptFile);
                return new TaskResult { Succeeded = false };
            }
        }
    }
}

/*
 * Runs a deployment of an already-built database project against one target database. Execute gets
 * a new engine from the factory and disposes it when the call ends. It copies the caller's
 * parameters into a DeployTaskRequest and runs the engine's deploy performer to completion. An
 * unsuccessful result becomes a TerminatingException that names the project.
 */
using System;
using System.IO;
using System.Threading;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.VersioningProject;

namespace ZalriLio.DLMAutomation.ReadyRoll.Deploy
{
    internal class DeployTaskExecutor : IDeployTaskExecutor
    {
        /// <summary>
        /// Invoked once per Execute, so no engine is shared between deployments.
        /// </summary>
        private readonly Func<IReadyRollEngine> _readyRollLifetimeScopeFactory;

        public DeployTaskExecutor(Func<IReadyRollEngine> readyRollLifetimeScopeFactory)
        {
            _readyRollLifetimeScopeFactory = readyRollLifetimeScopeFactory;
        }

        public void Execute(IDatabaseProject databaseProject, DeployTaskExecutorParameters deployTaskExecutorParameters)
        {
            using (var readyRollEngine = _readyRollLifetimeScopeFactory.Invoke())
            {
                // Used only in the error message, e.g. "src/Db.sqlproj" becomes "Db".
                var sqlProjFileNameWithoutExtension = Path.GetFileNameWithoutExtension(deployTaskExecutorParameters.SqlProjFileName);
                var builderTaskRequest = new DeployTaskRequest()
                {
                    ConnectionString = deployTaskExecutorParameters.ConnectionString,
                    DatabaseName = deployTaskExecutorParameters.Database,
                    DatabaseProject = databaseProject,
                    SnapshotPackagePath = deployTaskExecutorParameters.SnapshotPath,
                    DeployScriptFile = deployTaskExecutorParameters.TargetedDeploymentScriptPath
                };

                // CancellationToken.None means the deploy cannot be cancelled from here and runs
                // until the performer returns.
                var taskResult = readyRollEngine.GetDeployTaskPerformer().Execute(builderTaskRequest, CancellationToken.None);
                // No inner exception is attached, and the project name fills two arguments of the
                // error.
                if (!taskResult.Succeeded)
                    throw TerminatingException.New(CoreErrors.ReleaseExecutionFailure, null, sqlProjFileNameWithoutExtension, sqlProjFileNameWithoutExtension);
            }
        }
    }

    /// <summary>
    /// Immutable carrier passed straight through without validation; TargetedDeploymentScriptPath
    /// ends up as the request's DeployScriptFile.
    /// </summary>
    public class DeployTaskExecutorParameters
    {
        public DeployTaskExecutorParameters(string sqlProjFileName, string database, string connectionString, string snapshotPath, string targetedDeploymentScriptPath)
        {
            SqlProjFileName = sqlProjFileName;
            Database = database;
            ConnectionString = connectionString;
            SnapshotPath = snapshotPath;
            TargetedDeploymentScriptPath = targetedDeploymentScriptPath;
        }

        public string SqlProjFileName { get; }

        public string Database { get; }

        public string ConnectionString { get; }

        public string SnapshotPath { get; }

        public string TargetedDeploymentScriptPath { get; }
    }
}

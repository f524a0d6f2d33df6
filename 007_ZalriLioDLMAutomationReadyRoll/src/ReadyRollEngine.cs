using System;
using Autofac;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using ReadyRoll.MsBuild;
using ReadyRoll.MsBuild.Contracts;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.Versioning.Core.BuildExecution;
using ZalriLio.Versioning.Core.BuildExecution.Deploying;
using ZalriLio.Versioning.Core.BuildExecution.Patching;
using ZalriLio.Versioning.Core.EngineFacade;
using ZalriLio.Versioning.Engine.Api;
using ZalriLio.Versioning.Engine.Api.ProjectDeployment;

namespace ZalriLio.DLMAutomation.ReadyRoll
{
    /// <summary>
    /// Each instance opens its own child lifetime scope on the shared engine container, so callers
    /// must dispose it to release whatever that scope resolved.
    /// </summary>
    internal sealed class ReadyRollEngine : IReadyRollEngine
    {
        public ReadyRollEngine(ILog log)
        {
            var engineContainer = EngineContainer.Instance;
            // The MSBuild module receives a logger wrapping this caller's log, so engine output
            // raised within this scope goes to that log.
            var msBuildLogger = new ReadyRollOutputLogger(log);
            var msBuildModule = new MsBuildModule(msBuildLogger);
            // Registering the module inside the child scope, not on the shared container, keeps
            // each engine's logger from leaking into other scopes.
            _containerLifetimeScope = engineContainer.BeginLifetimeScope(builder =>
            {
                builder.RegisterModule(msBuildModule);
            });
        }

        private readonly ILifetimeScope _containerLifetimeScope;

        public IDatabaseProjectProvider GetDatabaseProjectProvider()
        {
            return _containerLifetimeScope.Resolve<IDatabaseProjectProvider>();
        }

        public ITaskPerformer<PatchTaskRequest, PatchTaskResult> GetPatchTaskPerformer()
        {
            return _containerLifetimeScope.Resolve<ITaskPerformer<PatchTaskRequest, PatchTaskResult>>();
        }

        public ITaskPerformer<DeployTaskRequest, TaskResult> GetDeployTaskPerformer()
        {
            return _containerLifetimeScope.Resolve<ITaskPerformer<DeployTaskRequest, TaskResult>>();
        }

        public IMigrationLogStateRetriever GetMigrationLogStateRetriever()
        {
            return _containerLifetimeScope.Resolve<IMigrationLogStateRetriever>();
        }

        /// <summary>
        /// Disposing the scope also disposes components it created, so nothing resolved from this
        /// engine should be used after Dispose.
        /// </summary>
        public void Dispose()
        {
            _containerLifetimeScope.Dispose();
        }

        public IBuildOutput GetBuildOutput()
        {
            return _containerLifetimeScope.Resolve<IBuildOutput>();
        }
    }

    /// <summary>
    ///     Adapt ReadyRoll's signature-based logging calls to our styleguide-compliant method calls.
    /// </summary>
    internal partial class ReadyRollOutputLogger : IBuildOutput, ILogger
    {
        public ReadyRollOutputLogger(ILog log)
        {
            _log = log;
        }

        /// <summary>
        /// Line and column are dropped, and every error reported through this method is logged as a
        /// warning carrying only the path and message.
        /// </summary>
        public void Error(string filePath, string message, int line = 0, int column = 0)
        {
            // we output our errors differently, so we send all signature-based errors here as warnings
            Warn(filePath, message);
        }

        private static void OutputWithLinesSplit(string message, Action<string> logFunction)
        {
            // a message passed here can contain multiple messages on separate lines. In DLMA it makes sense to use
            // each line as a separate call to the logger. In ReadyRoll, it's perfectly normal to call logger.Info() once with
            // a multi-line string and have that output on lines.
            var lines = message.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
                logFunction(line);
        }
        
        private readonly ILog _log;
    }

}

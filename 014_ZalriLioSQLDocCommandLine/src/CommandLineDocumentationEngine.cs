/*
 * Runs documentation generation for the console. The DocumentProject override hands the base
 * engine a ConsoleProgressTaskExecutor. Any worker-thread exception raised during that run is
 * written to the "CommandLine" log by a static handler.
 */
using System;
using log4net;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.Legacy.ProgressTasks;
using ZalriLio.SQLDoc.Engine;
using ZalriLio.SQLDoc.Engine.API;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Usage;

namespace ZalriLio.SQLDoc.CommandLine
{
    internal class CommandLineDocumentationEngine : DocumentationEngine
    {
        public override UriHelper UriHelper { get; } = new UriHelper((Uri)null);

        public CommandLineDocumentationEngine(ISQLDocUsage usageSession) : base(usageSession)
        {
        }

        protected override ProgressExecResult DocumentProject(IProject project, string serverName)
        {
            ProgressExecResult result;
            // The handler is subscribed before the base run starts, so failures during the run
            // reach it. The result is copied out before the executor is disposed at the end of the
            // using block.
            using (ConsoleProgressTaskExecutor executor = new ConsoleProgressTaskExecutor())
            {
                executor.WorkerThreadExceptionEvent += ProgressDialog_WorkerThreadExceptionEvent;
                result = base.DocumentProject(executor, project, serverName);
            }
            return result;
        }

        /// <summary>
        /// An AggregateException logs one header line, then one line for each direct inner
        /// exception, without flattening nested aggregates. Any other exception logs a single line
        /// with its message. No stack trace is logged either way.
        /// </summary>
        private static void ProgressDialog_WorkerThreadExceptionEvent(object sender, WorkerThreadExceptionEventArgs eventArgs)
        {
            Exception exception = eventArgs.WorkerException;
            AggregateException aggregateException = exception as AggregateException;
            ILog log = LogManager.GetLogger("CommandLine");
            if (aggregateException != null)
            {
                log.Error("Failed to generate documentation");
                foreach (Exception inner in aggregateException.InnerExceptions)
                {
                    log.Error(string.Format("reason '{0}'.", inner.Message));
                }
            }
            else
            {
                log.Error(string.Format("Failed to generate documentation, reason '{0}'.", exception.Message));
            }
        }
    }
}

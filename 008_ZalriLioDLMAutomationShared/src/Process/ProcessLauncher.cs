/*
 * Starts a program with its standard input, output and error redirected, and returns a task for
 * its exit code. The input writer comes back at once through the out parameter. Two thread-pool
 * tasks pump output and error lines into the handlers. A third task waits for exit, kills the
 * process past the timeout, waits for both pumps and disposes the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ZalriLio.Shared.OSAbstractions.Process;

namespace ZalriLio.DLMAutomation.Shared.Process
{
    internal sealed class ProcessLauncher : IProcessLauncher
    {
        private readonly IProcessFactory _processFactory;

        public ProcessLauncher(IProcessFactory processFactory)
        {
            Guard.ArgumentNotNull(processFactory, nameof(processFactory));

            _processFactory = processFactory;
        }

        /// <summary>
        /// The process starts before this returns, so a missing program throws here. Each output
        /// line goes to its handler as it comes; the task ends once the process has exited and both
        /// outputs are read. Past the timeout the process is killed and the task fails with a
        /// TimeoutException.
        /// </summary>
        public Task<int> SpawnRedirectedProcess(ProcessStartArguments processStartArguments, out StreamWriter standardInput, Action<string> standardOutputHandler, Action<string> standardErrorHandler, TimeSpan? timeout = null)
        {
            Guard.ArgumentNotNull(processStartArguments, nameof(processStartArguments));
            Guard.ArgumentNotNull(standardOutputHandler, nameof(standardOutputHandler));
            Guard.ArgumentNotNull(standardErrorHandler, nameof(standardErrorHandler));

            // Redirection needs UseShellExecute set to false; the process gets the unmasked
            // command line.
            var startInfo = new ProcessStartInfo(processStartArguments.FileName, processStartArguments.Arguments.UnmaskedValue)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            var process = _processFactory.Start(startInfo);
            standardInput = process.StandardInput;

            // Reading both streams at once keeps either pipe from filling and stalling the
            // process, so the two handlers may run at the same time on different threads.
            var outputReader = Task.Run(() => ReadLines(process.StandardOutput, standardOutputHandler));
            var errorReader = Task.Run(() => ReadLines(process.StandardError, standardErrorHandler));

            return Task.Run(() =>
            {
                using (process)
                {
                    // A null timeout waits without limit.
                    var exited = process.WaitForExit(timeout ?? Timeout.InfiniteTimeSpan);
                    if (!exited)
                    {
                        process.Kill();
                    }
                    // The readers are awaited even after a kill so the last lines still reach the
                    // handlers; an exception from a handler surfaces here as an AggregateException
                    // and faults the returned task.
                    Task.WaitAll(outputReader, errorReader);
                    if (!exited)
                    {
                        throw new TimeoutException($"{processStartArguments.FileName} did not exit within {timeout} and was stopped.");
                    }
                    return process.ExitCode;
                }
            });
        }

        /// <summary>
        /// Ends when ReadLine returns null, which happens once the process has closed that output.
        /// </summary>
        private static void ReadLines(TextReader reader, Action<string> handler)
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                handler(line);
            }
        }
    }
}

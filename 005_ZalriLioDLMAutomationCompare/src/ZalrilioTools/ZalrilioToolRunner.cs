/*
 * Locates a tool afresh on each run and starts it with redirected streams. Its standard input is
 * closed straight away, and the calling thread blocks until the tool exits. The exit code and the
 * gathered error lines are then wrapped in a ZalrilioToolResult. Locating comes before launching,
 * so a missing tool throws the locator's terminating error and no process starts. Each Run uses
 * its own error list, so the only state shared between runs is the injected locator and launcher.
 */
using System;
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Process;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    /// <summary>
    /// Runs each command-line tool as a child process and waits for it. Output lines go to the
    /// callbacks as they come; the error output is also gathered into the result. SQL Compare and
    /// SQL Data Compare exit 63 when the sources are identical.
    /// </summary>
    internal class ZalrilioToolRunner : ICompareRunner, IDataCompareRunner, IDataGeneratorRunner, IDocRunner
    {
        /// <summary>
        /// Passed only for Compare and Data Compare. The other tools get null, so
        /// AreDatabasesIdentical is false for them, because no int equals null.
        /// </summary>
        private const int IdenticalExitCode = 63;

        private readonly IZalrilioToolLocator _toolLocator;
        private readonly IProcessLauncher _processLauncher;

        public ZalrilioToolRunner(IZalrilioToolLocator toolLocator, IProcessLauncher processLauncher)
        {
            Guard.ArgumentNotNull(toolLocator, nameof(toolLocator));
            Guard.ArgumentNotNull(processLauncher, nameof(processLauncher));

            _toolLocator = toolLocator;
            _processLauncher = processLauncher;
        }

        public ZalrilioToolResult RunCompare(GuardedString commandLineArguments, Action<string> onStdOut, Action<string> onStdErr)
        {
            return Run(_toolLocator.LocateCompare(), commandLineArguments, onStdOut, onStdErr, IdenticalExitCode);
        }

        public ZalrilioToolResult RunDataCompare(GuardedString commandLineArguments, Action<string> onStdOut, Action<string> onStdErr)
        {
            return Run(_toolLocator.LocateDataCompare(), commandLineArguments, onStdOut, onStdErr, IdenticalExitCode);
        }

        public ZalrilioToolResult RunDataGenerator(GuardedString commandLineArguments, Action<string> onStdOut, Action<string> onStdErr)
        {
            return Run(_toolLocator.LocateDataGenerator(), commandLineArguments, onStdOut, onStdErr, null);
        }

        public ZalrilioToolResult RunDoc(GuardedString commandLineArguments, Action<string> onStdOut, Action<string> onStdErr)
        {
            return Run(_toolLocator.LocateDoc(), commandLineArguments, onStdOut, onStdErr, null);
        }

        private ZalrilioToolResult Run(string toolPath, GuardedString commandLineArguments, Action<string> onStdOut,
            Action<string> onStdErr, int? identicalExitCode)
        {
            // The error callback may run on a thread other than this one, so each Add takes a lock
            // on the list to keep concurrent callbacks from corrupting it.
            var errorOutput = new List<string>();
            var run = _processLauncher.SpawnRedirectedProcess(new ProcessStartArguments(toolPath, commandLineArguments),
                out var standardInput, onStdOut, line =>
                {
                    lock (errorOutput)
                    {
                        errorOutput.Add(line);
                    }
                    // The caller's callback runs after the line is recorded and outside the lock,
                    // so a slow callback does not hold the list.
                    onStdErr(line);
                });
            // Closing input gives any tool that reads standard input an end of input, rather than
            // leaving it waiting.
            standardInput.Close();
            // Blocks until the process task completes; GetResult rethrows a failure of the task
            // without wrapping it in an AggregateException.
            var exitCode = run.GetAwaiter().GetResult();
            // Lines are joined with the platform newline, so "a" and "b" give "a\r\nb" on Windows.
            // With no error lines the string is empty, which IsSuccess requires.
            return new ZalrilioToolResult(exitCode, string.Join(Environment.NewLine, errorOutput), identicalExitCode);
        }
    }
}

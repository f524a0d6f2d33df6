/*
 * Runs the console task executor twice. In the first run, two tasks report progress through a
 * shared operation and a percentage tracker, and that progress reaches the executor's Status
 * handler. In the second run, the first task throws; the test checks the Failed result, the
 * exception passed to the worker-exception event, and that the task after it never runs.
 */
using System;
using System.Collections.Generic;
using Xunit;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.Legacy.ProgressTasks;

namespace Backend.Tests
{
    // The executor writes to the console, which the command-line tests capture.
    [Collection("Console")]
    public class ProgressTasksTests
    {
        /// <summary>
        /// A minimal cancellable operation: Status is the handler that the executor and the tracker
        /// report through, and cancelling does nothing.
        /// </summary>
        private class Operation : ICancellable
        {
            public StatusEventHandler Status { get; set; }

            public void CancelOperation()
            {
            }
        }

        [Fact]
        public void ConsoleExecutor_RunsTasksOnAWorkerReportsProgressAndWorkerExceptions()
        {
            var reports = new List<string>();
            var threads = new List<int>();
            var operation = new Operation();
            ProgressExecResult result;
            using (var executor = new ConsoleProgressTaskExecutor())
            {
                // Each report is recorded as "percentage message", in the order it arrives.
                executor.Status = (sender, e) => reports.Add(e.Percentage + " " + e.Message);
                executor.AddTask("Reading", operation, () =>
                {
                    threads.Add(Environment.CurrentManagedThreadId);
                    var tracker = new ProgressPercentageTracker(operation);
                    // With an upper limit of 4, each Increment adds 25 percent. The expected
                    // reports are 0, 25 and 50 with the message "tables".
                    tracker.UpperLimit = 4;
                    tracker.Message = "tables";
                    tracker.Increment();
                    // This status has percentage -1 and message ".". reports is expected to hold
                    // only the three tracker lines, so it must not add an entry of its own.
                    operation.Status(operation, new StatusEventArgs(".", -1));
                    tracker.Increment();
                });
                executor.AddTask("Writing", operation, () => threads.Add(Environment.CurrentManagedThreadId));
                result = executor.Run();
            }

            Assert.Equal(ProgressExecResult.Success, result);
            Assert.Equal(new[] { "0 tables", "25 tables", "50 tables" }, reports);
            Assert.Equal(2, threads.Count);
            // Only the first task's thread is checked against the test thread; threads.Count shows
            // that both tasks ran.
            Assert.NotEqual(Environment.CurrentManagedThreadId, threads[0]);

            Exception reported = null;
            bool lastTaskRan = false;
            using (var executor = new ConsoleProgressTaskExecutor())
            {
                executor.WorkerThreadExceptionEvent += (sender, e) => reported = e.WorkerException;
                // The operation may be null for a task that reports no progress.
                executor.AddTask("Failing", null, () => { throw new InvalidOperationException("boom"); });
                executor.AddTask("Skipped", null, () => lastTaskRan = true);
                result = executor.Run();
            }

            Assert.Equal(ProgressExecResult.Failed, result);
            Assert.Equal("boom", reported.Message);
            // The failure stops the run, so the second task never executes.
            Assert.False(lastTaskRan);
        }
    }
}

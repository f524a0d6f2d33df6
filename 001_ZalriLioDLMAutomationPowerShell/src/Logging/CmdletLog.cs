/*
 * Collects log output from any thread but writes it to the cmdlet's debug, verbose, host, warning
 * and progress streams only on the thread that created the logger. Each log method wraps its write
 * in an action and queues it under a lock. A call made on the creating thread drains the whole
 * queue in order. Calls from other threads wait until the next such call, or until Flush is called
 * there.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Threading;
using ZalriLio.DLMAutomation.Shared;

namespace ZalriLio.DLMAutomation.PowerShell.Logging
{
    internal sealed class CmdletLog : ICmdletLog
    {
        private readonly Cmdlet _cmdlet;
        private readonly int _cmdletThreadId;
        private readonly Queue<Action> _queuedLogActions = new Queue<Action>();

        public CmdletLog(Cmdlet cmdlet)
        {
            Guard.ArgumentNotNull(cmdlet, nameof(cmdlet));

            _cmdlet = cmdlet;
            // Captured at construction, so the logger must be created on the cmdlet's processing
            // thread, which alone runs queued writes.
            _cmdletThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        private bool IsCmdletThread => Thread.CurrentThread.ManagedThreadId == _cmdletThreadId;

        private void ProcessLogAction(Action action)
        {
            lock (_queuedLogActions)
            {
                _queuedLogActions.Enqueue(action);

                // Off the cmdlet thread the action just stays queued; on it, older actions run
                // before this one, keeping call order.
                if (IsCmdletThread)
                {
                    // Flush any log actions that happened before we entered the cmdlet thread
                    while (_queuedLogActions.Count > 0)
                    {
                        _queuedLogActions.Dequeue()();
                    }
                }
            }
        }

        public void Debug(string text)
        {
            ProcessLogAction(() => _cmdlet.WriteDebug(text));
        }

        public void Verbose(string text)
        {
            ProcessLogAction(() => _cmdlet.WriteVerbose(text));
        }

        public void Info(string text)
        {
            ProcessLogAction(() => _cmdlet.CommandRuntime.Host.UI.WriteLine(text));
        }

        public void Warning(string text)
        {
            ProcessLogAction(() => _cmdlet.WriteWarning(text));
        }

        public void Progress(string activity, string status, int percentComplete)
        {
            // Every record uses activity id 1, and exactly 100 marks it Completed; any other
            // value, such as 40, leaves it Processing.
            var record = new ProgressRecord(1, activity, status)
            {
                PercentComplete = percentComplete,
                RecordType = percentComplete == 100 ? ProgressRecordType.Completed : ProgressRecordType.Processing,
            };
            ProcessLogAction(() => _cmdlet.WriteProgress(record));
        }
        /// <summary>
        /// By using Flush() to process logs (messages, etc.) we ensure that they will be output to their respective streams on the
        /// cmdlet thread.
        /// </summary>
        public void Flush()
        {
            // Throws rather than draining, so this path never writes to the cmdlet from another
            // thread.
            if (!IsCmdletThread)
            {
                throw new InvalidOperationException("Flush call was not made on the cmdlet input processing thread");
            }

            lock (_queuedLogActions)
            {
                while (_queuedLogActions.Count > 0)
                {
                    _queuedLogActions.Dequeue()();
                }
            }
        }
    }
}

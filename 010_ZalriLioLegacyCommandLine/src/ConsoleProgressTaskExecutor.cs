using System;
using ZalriLio.Legacy.CommandLine.Logging;
using ZalriLio.Legacy.ProgressTasks;
using System.Threading;

namespace ZalriLio.Legacy.CommandLine
{
    /// <summary>
    /// Runs tasks in blocking mode and lets the keyboard cancel them while waiting.
    /// </summary>
    public class ConsoleProgressTaskExecutor : SimpleProgressTaskExecutor
    {
        /// <summary>
        /// Static and shared, so the executor built most recently replaces any earlier one.
        /// </summary>
        private static ConsoleProgressTaskExecutor m_currentTask;

        /// <summary>
        /// Constructor
        /// </summary>
        public ConsoleProgressTaskExecutor()
        {
            m_currentTask = this;
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing">Objects will be disposed if <c>true</c>. Objects will not be
        /// disposed if <c>false</c>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleared on every explicit dispose, even when a newer instance has since replaced
                // it.
                m_currentTask = null;
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Whether to block until all tasks have completed after calling Run
        /// </summary>
        public override bool BlockOnRun
        {
            get
            {
                return base.BlockOnRun;
            }
            set
            {
                // Setting is refused, because the keyboard polling in Block only happens when the
                // executor blocks.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Waits until all currently executing tasks have completed before
        /// finishing. Allows the user to hit escape to cancel.
        /// </summary>
        protected override void Block()
        {
            try
            {
                // Disposing the keyboard restores the previous console mode on every exit from the
                // loop.
                using (ConsoleKeyboard keyboard = new ConsoleKeyboard())
                {
                    while (!HaveAllTasksCompleted())
                    {
                        if (keyboard.HasEscapeOrCtrlCBeenHit())
                        {
                            // Cancellation does not break the loop; it keeps waiting until the
                            // tasks finish.
                            CancelOperation();
                        }
                        Thread.Sleep(100);
                    }
                }
            }
            catch
            {
                // Used when there is no console keyboard, such as redirected input, or when
                // polling throws; it still waits, but cannot cancel.
                while (!HaveAllTasksCompleted())
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Logs the name of a new progress task.
        /// </summary>
        /// <param name="name">Name of the task</param>
        protected override void OutputTaskName(string name)
        {
            Logger.Info(name);
        }

        /// <summary>
        /// Passes status updates from the task on to the base handler,
        /// ignoring bare "." progress messages.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Status update event arguments</param>
        protected override void TaskUpdateProgressBarPrivate(object sender, StatusEventArgs e)
        {
            // Bare dots are treated as heartbeat ticks and left out of the console output.
            if (e.Message != ".")
                base.TaskUpdateProgressBarPrivate(sender, e);
        }
    }
}

using System;

namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// Carries the exception that ended a task on the executor's worker thread.
    /// </summary>
    public class WorkerThreadExceptionEventArgs : EventArgs
    {
        private readonly Exception m_WorkerException;

        public WorkerThreadExceptionEventArgs(Exception workerException)
        {
            m_WorkerException = workerException;
        }

        public Exception WorkerException
        {
            get { return m_WorkerException; }
        }
    }
}

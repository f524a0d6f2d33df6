using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ZalriLio.Util;

namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// Runs named tasks one after another on a worker thread, shows each task's name and progress
    /// on the console, and passes the reports on to its own Status listener. A task that throws
    /// ends the run as Failed and is reported through WorkerThreadExceptionEvent; CancelOperation
    /// passes on to the running task and skips the rest. An executor runs its tasks once.
    /// </summary>
    public class SimpleProgressTaskExecutor : DisposableBase, ICancellable
    {
        private readonly object m_Lock = new object();
        private readonly List<ProgressTask> m_Tasks = new List<ProgressTask>();
        private readonly TextWriter m_Output = Console.Out;
        private Thread m_Worker;
        private ICancellable m_CurrentTask;
        private volatile bool m_Cancelled;
        private ProgressExecResult m_Result = ProgressExecResult.Running;
        private bool m_BlockOnRun = true;
        private string m_LastMessage;
        private int m_LastPercentage = -1;

        /// <summary>
        /// Raised on the worker thread with the exception that ended a task.
        /// </summary>
        public event EventHandler<WorkerThreadExceptionEventArgs> WorkerThreadExceptionEvent;

        /// <summary>
        /// Hears every progress report that the executor shows.
        /// </summary>
        public StatusEventHandler Status { get; set; }

        /// <summary>
        /// Whether Run waits until all tasks have completed; true by default.
        /// </summary>
        public virtual bool BlockOnRun
        {
            get { return m_BlockOnRun; }
            set { m_BlockOnRun = value; }
        }

        /// <summary>
        /// How the run ended, or Running until it has.
        /// </summary>
        public ProgressExecResult Result
        {
            get { lock (m_Lock) { return m_Result; } }
        }

        /// <summary>
        /// Queues a task: work runs on the worker thread, and task is the operation it drives,
        /// whose Status the executor listens to and which hears CancelOperation. task may be null.
        /// </summary>
        public void AddTask(string name, ICancellable task, Action work)
        {
            CheckDisposed();
            lock (m_Lock)
            {
                if (m_Worker != null)
                {
                    throw new InvalidOperationException("The tasks are already running.");
                }
                m_Tasks.Add(new ProgressTask(name, task, work));
            }
        }

        /// <summary>
        /// Starts the queued tasks on the worker thread. When BlockOnRun is set it returns how they
        /// ended, otherwise Running at once.
        /// </summary>
        public ProgressExecResult Run()
        {
            CheckDisposed();
            lock (m_Lock)
            {
                if (m_Worker != null)
                {
                    throw new InvalidOperationException("The tasks are already running.");
                }
                m_Worker = new Thread(RunTasks);
                m_Worker.IsBackground = true;
                m_Worker.Name = "ProgressTasks";
                m_Worker.Start();
            }

            if (!BlockOnRun)
            {
                return ProgressExecResult.Running;
            }
            Block();
            return Result;
        }

        public void CancelOperation()
        {
            m_Cancelled = true;
            ICancellable current = m_CurrentTask;
            if (current != null)
            {
                current.CancelOperation();
            }
        }

        /// <summary>
        /// True before Run and once the worker thread has finished.
        /// </summary>
        public bool HaveAllTasksCompleted()
        {
            Thread worker;
            lock (m_Lock)
            {
                worker = m_Worker;
            }
            return worker == null || !worker.IsAlive;
        }

        /// <summary>
        /// Waits until all tasks have completed.
        /// </summary>
        protected virtual void Block()
        {
            m_Worker.Join();
        }

        /// <summary>
        /// Shows the name of a task as it starts.
        /// </summary>
        protected virtual void OutputTaskName(string name)
        {
            m_Output.WriteLine(name);
        }

        /// <summary>
        /// Shows a report of the running task when its message or percentage has changed, and
        /// passes it on to Status.
        /// </summary>
        protected virtual void TaskUpdateProgressBarPrivate(object sender, StatusEventArgs e)
        {
            string message = e.Message ?? m_LastMessage;
            if (message != m_LastMessage || e.Percentage != m_LastPercentage)
            {
                m_LastMessage = message;
                m_LastPercentage = e.Percentage;
                m_Output.WriteLine(e.Percentage < 0 ? message : string.Format("{0,3}% {1}", e.Percentage, message));
            }

            StatusEventHandler status = Status;
            if (status != null)
            {
                status(sender, e);
            }
        }

        private void RunTasks()
        {
            List<ProgressTask> tasks;
            lock (m_Lock)
            {
                tasks = new List<ProgressTask>(m_Tasks);
            }

            bool failed = false;
            foreach (ProgressTask task in tasks)
            {
                if (m_Cancelled)
                {
                    break;
                }

                OutputTaskName(task.Name);
                m_LastMessage = null;
                m_LastPercentage = -1;
                if (task.Cancellable != null)
                {
                    task.Cancellable.Status = TaskUpdateProgressBarPrivate;
                }
                m_CurrentTask = task.Cancellable;
                try
                {
                    task.Work();
                }
                catch (OperationCanceledException)
                {
                    m_Cancelled = true;
                }
                catch (Exception ex)
                {
                    failed = true;
                    EventHandler<WorkerThreadExceptionEventArgs> handler = WorkerThreadExceptionEvent;
                    if (handler != null)
                    {
                        handler(this, new WorkerThreadExceptionEventArgs(ex));
                    }
                    break;
                }
                finally
                {
                    m_CurrentTask = null;
                }
            }

            lock (m_Lock)
            {
                m_Result = failed ? ProgressExecResult.Failed : m_Cancelled ? ProgressExecResult.Cancelled : ProgressExecResult.Success;
            }
        }

        /// <summary>
        /// Disposing while tasks run cancels them and waits for the worker thread to end.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !HaveAllTasksCompleted())
            {
                CancelOperation();
                m_Worker.Join();
            }
            base.Dispose(disposing);
        }

        private sealed class ProgressTask
        {
            internal readonly string Name;
            internal readonly ICancellable Cancellable;
            internal readonly Action Work;

            internal ProgressTask(string name, ICancellable cancellable, Action work)
            {
                Name = name;
                Cancellable = cancellable;
                Work = work;
            }
        }
    }
}

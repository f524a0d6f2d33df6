using System;

namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// Counts the steps of an operation against UpperLimit and reports the percentage done, with
    /// the current message, through the operation's Status handler.
    /// </summary>
    public class ProgressPercentageTracker
    {
        private readonly ICancellable m_Cancellable;
        private int m_UpperLimit = 100;
        private int m_Count;
        private string m_Message;

        public ProgressPercentageTracker(ICancellable cancellable)
        {
            m_Cancellable = cancellable;
        }

        /// <summary>
        /// The number of steps that makes 100 percent; setting it starts the count again.
        /// </summary>
        public int UpperLimit
        {
            get { return m_UpperLimit; }
            set
            {
                m_UpperLimit = value;
                m_Count = 0;
            }
        }

        /// <summary>
        /// The message sent with each report; setting it reports at once.
        /// </summary>
        public string Message
        {
            get { return m_Message; }
            set
            {
                m_Message = value;
                Report();
            }
        }

        /// <summary>
        /// Steps past UpperLimit stay at 100 percent.
        /// </summary>
        private int Percentage
        {
            get { return m_UpperLimit <= 0 ? 100 : Math.Min(100, m_Count * 100 / m_UpperLimit); }
        }

        /// <summary>
        /// Counts one step done and reports.
        /// </summary>
        public void Increment()
        {
            m_Count++;
            Report();
        }

        private void Report()
        {
            StatusEventHandler status = m_Cancellable == null ? null : m_Cancellable.Status;
            if (status != null)
            {
                status(this, new StatusEventArgs(m_Message, Percentage));
            }
        }
    }
}

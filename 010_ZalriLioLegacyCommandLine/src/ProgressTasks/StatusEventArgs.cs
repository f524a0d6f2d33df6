using System;

namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// One progress report: a message, a percentage from 0 to 100, or both. A null message or a
    /// percentage of -1 means that part is not reported.
    /// </summary>
    public class StatusEventArgs : EventArgs
    {
        private readonly string m_Message;
        private readonly int m_Percentage;

        public StatusEventArgs(string message, int percentage)
        {
            m_Message = message;
            m_Percentage = percentage;
        }

        public string Message
        {
            get { return m_Message; }
        }

        public int Percentage
        {
            get { return m_Percentage; }
        }
    }
}

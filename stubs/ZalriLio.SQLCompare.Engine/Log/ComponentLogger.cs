// Stand-in for the comparison engine's ComponentLogger (ZalriLio.SQLCompare.Engine.Log): one
// component's log, written through log4net.

using System;
using log4net;

namespace ZalriLio.SQLCompare.Engine.Log
{
    public class ComponentLogger
    {
        private readonly ILog m_Log;

        internal ComponentLogger(ILog log)
        {
            m_Log = log;
        }

        public void LogInformation(string message)
        {
            m_Log.Info(message);
        }

        public void LogError(string message)
        {
            m_Log.Error(message);
        }

        public void LogError(Exception exception, string message)
        {
            m_Log.Error(message, exception);
        }
    }
}

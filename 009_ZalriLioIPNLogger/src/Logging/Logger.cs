using System;
using System.Collections.Generic;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// Process-wide logging: hands each message to every registered sink whose level mask holds the
    /// message's level. A sink that fails (e.g. the Windows event log where there is none) does not
    /// stop the others.
    /// </summary>
    public static class Logger
    {
        private static readonly object s_Lock = new object();
        private static readonly List<ILogger> s_Loggers = new List<ILogger>();
        private static string s_ApplicationName;

        public static List<ILogger> Loggers
        {
            get { return s_Loggers; }
        }

        /// <summary>
        /// Application name, used for the default log file and the event log source.
        /// </summary>
        public static string ApplicationName
        {
            get { return s_ApplicationName; }
        }

        public static void Initialize(string appName, LogLevel level)
        {
            lock (s_Lock)
            {
                s_ApplicationName = appName;
                foreach (ILogger logger in s_Loggers)
                {
                    logger.Level = level;
                }
            }
        }

        public static void Log(LogLevel level, string component, string message)
        {
            Log(level, component, null, message);
        }

        public static void Log(LogLevel level, string component, Exception exception, string message)
        {
            lock (s_Lock)
            {
                foreach (ILogger logger in s_Loggers)
                {
                    if ((logger.Level & level) == 0)
                        continue;
                    try
                    {
                        logger.Write(level, component, exception, message);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(logger.GetType().Name + " failed: " + e.Message);
                    }
                }
            }
        }
    }
}

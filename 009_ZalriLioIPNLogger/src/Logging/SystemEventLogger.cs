using System;
using System.Diagnostics;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// Writes to the Windows Application event log under the name given to Logger.Initialize. Where
    /// there is no event log (not Windows) the write throws, and Logger goes on with its other sinks.
    /// </summary>
    public class SystemEventLogger : ILogger
    {
        public SystemEventLogger(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; set; }

        public void Write(LogLevel level, string component, Exception exception, string message)
        {
            string text = component + ": " + message;
            if (exception != null)
                text += Environment.NewLine + exception;
            EventLogEntryType type = level >= LogLevel.Error ? EventLogEntryType.Error
                : level == LogLevel.Warn ? EventLogEntryType.Warning : EventLogEntryType.Information;
            EventLog.WriteEntry(Logger.ApplicationName ?? "ZalriLio", text, type);
        }
    }
}

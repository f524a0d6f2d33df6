// Stand-in for log4net's EventLogAppender, which log4net's .NET (netstandard) build lacks: writes
// each event to the Windows event log under ApplicationName as its source (Windows only; elsewhere
// System.Diagnostics.EventLog throws and log4net reports the appender's failure).
using System.Diagnostics;
using log4net.Core;

namespace log4net.Appender
{
    public class EventLogAppender : AppenderSkeleton
    {
        public string ApplicationName { get; set; } = System.AppDomain.CurrentDomain.FriendlyName;

        protected override bool RequiresLayout => true;

        protected override void Append(LoggingEvent loggingEvent)
        {
            var level = loggingEvent.Level;
            var type = level >= Level.Error ? EventLogEntryType.Error : level >= Level.Warn ? EventLogEntryType.Warning : EventLogEntryType.Information;
            EventLog.WriteEntry(ApplicationName, RenderLoggingEvent(loggingEvent), type);
        }
    }
}

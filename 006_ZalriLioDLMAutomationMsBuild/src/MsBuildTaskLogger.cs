/*
 * Forwards MSBuild build events into the application's ILog as indented text. Initialize
 * subscribes to project start and finish, messages, warnings and errors. Each handler builds a
 * prefix from the sender name and, for diagnostics, the file position, then hands it to write
 * helpers in the other part of this partial class. Nested projects deepen a shared tab indent,
 * which LogLines puts in front of every line.
 */
using System;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.MsBuild
{
    internal sealed partial class MsBuildTaskLogger : Logger
    {
        private readonly ILog _log;
        private string _indent = "";

        public MsBuildTaskLogger(ILog log)
        {
            _log = log;
            Verbosity = LoggerVerbosity.Detailed;
        }

        public override void Initialize(IEventSource eventSource)
        {
            // With a null source nothing is subscribed, so this logger produces no output.
            if (eventSource == null) return;
            eventSource.ProjectStarted += EventSource_ProjectStarted;
            eventSource.MessageRaised += EventSource_MessageRaised;
            eventSource.WarningRaised += EventSource_WarningRaised;
            eventSource.ErrorRaised += EventSource_ErrorRaised;
            eventSource.ProjectFinished += EventSource_ProjectFinished;
        }

        private void EventSource_ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            var text = PrependSenderToMessage($"ERROR {e.File}({e.LineNumber},{e.ColumnNumber}): ", e);
            WriteWarning(text, e);
        }

        private void EventSource_WarningRaised(object sender, BuildWarningEventArgs e)
        {
            var text = PrependSenderToMessage($"Warning {e.File}({e.LineNumber},{e.ColumnNumber}): ", e);
            WriteWarning(text, e);
        }

        private void EventSource_MessageRaised(object sender, BuildMessageEventArgs e)
        {
            var text = PrependSenderToMessage(string.Empty, e);
            // High and Normal importance both go to verbose output; only Low goes to debug.
            switch (e.Importance)
            {
                case MessageImportance.High:
                    WriteVerbose(text, e);
                    break;
                case MessageImportance.Low:
                    WriteDebug(text, e);
                    break;
                case MessageImportance.Normal:
                default:
                    WriteVerbose(text, e);
                    break;
            }
        }

        private void EventSource_ProjectStarted(object sender, ProjectStartedEventArgs e)
        {
            WriteVerbose(string.Empty, e);
            // The tab is added after the start line is written and removed before the finish line
            // is written, so both lines of a project sit at the same depth. A project nested one
            // level down gets one tab.
            _indent = _indent + "\t";
        }

        private void EventSource_ProjectFinished(object sender, ProjectFinishedEventArgs e)
        {
            // This guard stops an unmatched finish event from failing on an empty indent.
            if (_indent.Length > 0)
                _indent = _indent.Substring(0, _indent.Length - 1);
            WriteVerbose(string.Empty, e);
        }

        private void LogLines(string message, BuildEventArgs e, Action<string> logAction)
        {
            // The prefix is joined to the event message before splitting, and empty entries are
            // dropped. For example, "a\r\n\r\nb" gives two lines, each with the indent added in
            // front.
            var lines = (message + e.Message).Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                logAction(_indent + line);
            }
        }

        private static string PrependSenderToMessage(string line, BuildEventArgs e)
        {
            // For example, sender Csc with an error prefix gives "Csc: ERROR x.cs(3,5): ". With an
            // empty line, the result still ends in a colon and a space.
            return $"{e.SenderName}: {line}";
        }
    }
}

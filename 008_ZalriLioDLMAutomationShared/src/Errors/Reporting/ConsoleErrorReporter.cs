/*
 * Reports an exception by writing its ToString() text as a warning through the injected log.
 */
using System;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Shared.Errors.Reporting
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Gendarme.Rules.Exceptions", "DoNotSwallowErrorsCatchingNonSpecificExceptionsRule", Justification = "TBA")]
    class ConsoleErrorReporter : IErrorReporter
    {
        private readonly ILog _log;

        public ConsoleErrorReporter(ILog log)
        {
            _log = log;
        }

        public void Report(Exception exception)
        {
            // The exception must not be null. The text includes type, message and stack trace.
            _log.Warning(exception.ToString());
        }
    }
}

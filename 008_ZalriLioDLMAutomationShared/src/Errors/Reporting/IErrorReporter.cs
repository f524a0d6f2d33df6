/*
 * Defines one operation that takes an exception for reporting. Implementations decide where it
 * goes.
 */
using System;

namespace ZalriLio.DLMAutomation.Shared.Errors.Reporting
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "End", Justification = "Gendarme override.")]
    public interface IErrorReporter
    {
        void Report(Exception exception);
    }
}

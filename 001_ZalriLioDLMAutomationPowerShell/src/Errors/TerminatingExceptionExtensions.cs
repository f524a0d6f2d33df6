/*
 * Converts a TerminatingException into an ErrorRecord by passing it, its target object and its
 * format arguments to its error's ToErrorRecord extension.
 */
using System.Management.Automation;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.Errors
{
    internal static class TerminatingExceptionExtensions
    {
        public static ErrorRecord ToErrorRecord(this TerminatingException terminating)
        {
            return terminating.Error.ToErrorRecord(terminating, terminating.TargetObject, terminating.MessageFormatArgs);
        }
    }
}

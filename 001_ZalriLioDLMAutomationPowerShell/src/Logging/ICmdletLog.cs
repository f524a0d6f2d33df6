/*
 * Extends the shared log with a Flush operation for cmdlet use.
 */
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.PowerShell.Logging
{
    public interface ICmdletLog : ILog
    {
        void Flush();
    }
}

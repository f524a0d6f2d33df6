/*
 * Starts a process with redirected streams and returns a task for its exit code. It hands back a
 * writer for standard input and passes output and error text to separate callbacks. A timeout is
 * optional.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ZalriLio.DLMAutomation.Shared.Process
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Gendarme.Rules.Portability", "ProcessExitCodeRule", Justification = "Overridable in inheriting classes.")]
    public interface IProcessLauncher
    {
        Task<int> SpawnRedirectedProcess(ProcessStartArguments processStartArguments, out StreamWriter standardInput, Action<string> standardOutputHandler, Action<string> standardErrorHandler, TimeSpan? timeout = null);
    }
}

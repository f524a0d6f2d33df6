/*
 * Runs a process from start arguments and returns its messages as a sequence.
 */
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.Shared.Process
{
    public interface IProcessHelper
    {
        IEnumerable<ProcessMessage> ExecuteProcess(ProcessStartArguments processStartArguments);
    }
}

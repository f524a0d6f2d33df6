/*
 * Contract for running the doc tool with guarded command-line arguments and stdout and stderr
 * callbacks, returning a tool result.
 */
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    public interface IDocRunner
    {
        ZalrilioToolResult RunDoc (GuardedString commandLineArguments,
            System.Action<string> onStdOut,
            System.Action<string> onStdErr);
    }
}

/*
 * Contract for running the data generator with guarded command-line arguments and stdout and
 * stderr callbacks, returning a tool result.
 */
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    public interface IDataGeneratorRunner
    {
        ZalrilioToolResult RunDataGenerator (GuardedString commandLineArguments,
            System.Action<string> onStdOut,
            System.Action<string> onStdErr);
    }
}

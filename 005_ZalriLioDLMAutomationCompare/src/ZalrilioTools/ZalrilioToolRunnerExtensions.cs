using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    /// <summary>
    /// Runs a tool with its output going to the log: standard output as verbose, error output as
    /// debug (the error output also comes back in the result).
    /// </summary>
    internal static class ZalrilioToolRunnerExtensions
    {
        public static ZalrilioToolResult RunCompare(this ICompareRunner runner, GuardedString commandLineArguments, ILog log)
        {
            return runner.RunCompare(commandLineArguments, log.Verbose, log.Debug);
        }

        public static ZalrilioToolResult RunDataCompare(this IDataCompareRunner runner, GuardedString commandLineArguments, ILog log)
        {
            return runner.RunDataCompare(commandLineArguments, log.Verbose, log.Debug);
        }

        public static ZalrilioToolResult RunDataGenerator(this IDataGeneratorRunner runner, GuardedString commandLineArguments, ILog log)
        {
            return runner.RunDataGenerator(commandLineArguments, log.Verbose, log.Debug);
        }

        public static ZalrilioToolResult RunDoc(this IDocRunner runner, GuardedString commandLineArguments, ILog log)
        {
            return runner.RunDoc(commandLineArguments, log.Verbose, log.Debug);
        }
    }
}

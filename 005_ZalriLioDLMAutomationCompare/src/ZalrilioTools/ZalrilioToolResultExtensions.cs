/*
 * Checks a finished tool run and throws a terminating error when it failed, choosing the error
 * through a mapping from the result in ZalriLioToolErrors. Each public method fixes the executable
 * name that appears in the message. HandleResult logs the exit code before testing the result, so
 * the code reaches the debug log for passing and failing runs alike.
 */
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    /// <summary>
    /// Turns a failed tool run into the terminating error its exit code maps to in
    /// ZalriLioToolErrors; a successful run (identical included) passes.
    /// </summary>
    internal static class ZalrilioToolResultExtensions
    {
        public static void HandleSQLCompareResult(this ZalrilioToolResult result, ILog log, object targetObject = null)
        {
            // SQL Compare's mapping also takes the executable name, so it is wrapped in a lambda;
            // the other two mappings take only the result.
            result.HandleResult(log, targetObject, "SQLCompare.exe", r => ZalriLioToolErrors.GetErrorForCompareErrorResult(r, "SQLCompare.exe"));
        }

        public static void HandleSQLDataGeneratorResult(this ZalrilioToolResult result, ILog log, object targetObject = null)
        {
            result.HandleResult(log, targetObject, "SQLDataGenerator.exe", ZalriLioToolErrors.GetErrorForDataGeneratorErrorResult);
        }

        public static void HandleSQLDocResult(this ZalrilioToolResult result, ILog log, object targetObject = null)
        {
            result.HandleResult(log, targetObject, "SQLDoc.exe", ZalriLioToolErrors.GetErrorForDocErrorResult);
        }

        internal static void HandleResult(this ZalrilioToolResult result, ILog log, object targetObject, string executable,
            System.Func<ZalrilioToolResult, Error<string, int?, string>> getError)
        {
            log.Debug($"{executable} exited with code {result.ExitCode}.");
            // A run that exited 0, or with the identical code, but wrote any error output still
            // fails here.
            if (result.IsSuccess)
            {
                return;
            }
            // The three error arguments after the target object match Error<string, int?, string>:
            // the executable name, the exit code and the gathered error output.
            throw TerminatingException.New(getError(result), null, targetObject, executable, result.ExitCode, result.ErrorOutput);
        }
    }
}

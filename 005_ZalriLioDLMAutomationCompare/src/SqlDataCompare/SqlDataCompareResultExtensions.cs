using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.SqlDataCompare
{
    /// <summary>
    /// SQL Data Compare shares SQL Compare's exit codes: 0 when it found differences, 63 when the
    /// data is identical.
    /// </summary>
    internal static class SqlDataCompareResultExtensions
    {
        public static void HandleSQLDataCompareResult(this ZalrilioToolResult result, ILog log, object targetObject = null)
        {
            result.HandleResult(log, targetObject, "SQLDataCompare.exe", r => ZalriLioToolErrors.GetErrorForCompareErrorResult(r, "SQLDataCompare.exe"));
        }
    }
}

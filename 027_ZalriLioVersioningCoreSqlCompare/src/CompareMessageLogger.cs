/*
 * Writes a comparison's warnings and messages to the debug log: one header line, then one entry
 * for each message that GetLog returns, in the order it returns them.
 */
using Autofac;
using log4net;
using ReadyRoll.Comparison;
using ZalriLio.Versioning.Engine.Api.TransactSql;

namespace ZalriLio.Versioning.Core.SqlCompare
{
    public static class CompareMessageLogger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (CompareMessageLogger));

        public static void LogCompareMessages(IComparison comparison)
        {
            Log.Debug("WARNINGS AND MESSAGES");
            foreach (var message in comparison.GetLog())
            {
                Log.Debug(message);
            }
        }
    }
}

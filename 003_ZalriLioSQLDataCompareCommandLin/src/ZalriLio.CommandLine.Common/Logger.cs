using System;
using ZalriLio.Legacy.CommandLine;

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// Reports the exception that ended a run: to the legacy command-line logger, and its message
    /// on the error output (the whole exception in verbose mode).
    /// </summary>
    public static class Logger
    {
        public static void UnhandledException(Exception exception)
        {
            ZalriLio.Legacy.CommandLine.Logging.Logger.Info("Unhandled exception", exception);
            Console.Error.WriteLine(ZalriLio.Legacy.CommandLine.CommandLine.IsVerboseMode ? exception.ToString() : "Error: " + exception.Message);
        }
    }
}

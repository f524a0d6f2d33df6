/*
 * Sets IpnLogManager's level and initializes the log file before taking a logger, then logs one
 * message at each level, one of them with an exception. Finally it reports whether a log file name
 * is available. Level and Initialize must run before GetLogger and before any logging call.
 */
using System;
using System.IO;
using ZalriLio.IPNLogger;
using ZalriLio.Shared.Utils.Logging;

namespace IpnLoggerExample
{
    /// <summary>
    /// Logs at every level through IpnLogManager with Info and above let through, then prints where
    /// the log file is. Usage: IpnLogger [log file]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "IpnLogger-example.log");
            // Level is a combination of flags. Trace and Debug are left out, so the first two
            // calls below are filtered.
            IpnLogManager.Level = LogLevel.Info | LogLevel.Warn | LogLevel.Error | LogLevel.Fatal;
            IpnLogger.Initialize(path);

            IpnLogger log = IpnLogManager.GetLogger(typeof(Program));
            log.Trace("trace: not written");
            log.Debug("debug: not written");
            // Messages take composite-format arguments, here with {0} filled by the argument
            // count.
            log.Info("info: started with {0} argument(s)", args.Length);
            log.Warn("warn: disk {0} is {1}% full", "/tmp", 91);
            try
            {
                throw new InvalidOperationException("example failure");
            }
            catch (InvalidOperationException e)
            {
                log.Error(e, "error: the step failed");
            }

            string logFileName;
            // When TryGetLogFileName returns false, "No log file" is printed instead of a path.
            if (IpnLogManager.TryGetLogFileName(out logFileName))
                Console.WriteLine("Log file: " + logFileName);
            else
                Console.WriteLine("No log file");
        }
    }
}

/*
 * Configures log4net for the process. InitialiseLogging takes the default repository and attaches
 * a date-rolling file appender and an error-only Windows event log appender. It then exposes the
 * log folder and hierarchy through LoggingInterface, writes session start details, and hooks
 * unhandled AppDomain exceptions so they are logged. The command-line variant does all of that and
 * then adds a console appender. Every appender shares one pattern layout. Calling
 * InitialiseLogging again attaches the appenders and the exception handler a second time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using ZalriLio.SQLCompare.Engine.Log;
using Logger = ZalriLio.SQLCompare.Engine.Log.Logger;

namespace ZalriLio.SQLDoc.Engine.Logging
{
    public static class LogService
    {
        private static readonly ComponentLogger s_Log = Logger.GetComponentLogger("LogService");
        public static LoggingUIInterface LoggingInterface { get; private set; }
        /// <summary>
        /// Each line holds the time with milliseconds, the level padded or cut to 7 characters, the
        /// logger name to 20 and the thread to 3, then the message.
        /// </summary>
        private static readonly PatternLayout s_LogLayout = new PatternLayout("%date{HH:mm:ss.fff}|%-7.7level|%-20.20logger|%-3.3thread|%message%newline");

        /// <summary>
        /// This is a folder under local application data, ending in a separator. With
        /// StaticLogFileName off, the appender appends the DatePattern name to it. Backslashes are
        /// swapped for the platform separator.
        /// </summary>
        private static readonly string s_LogFileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), string.Format(@"ZalriLio\Logs\{0}\", DocumentationOptions.ProductNameAndMajorVersion).Replace('\\', Path.DirectorySeparatorChar));

        private static Hierarchy s_LoggingHierarchy;

        public static void InitialiseLogging()
        {
            s_LoggingHierarchy = (Hierarchy) LogManager.GetRepository();

            ConfigureFileAppender(s_LoggingHierarchy, s_LogLayout, s_LogFileName);
            ConfigureSystemEventAppender(s_LoggingHierarchy, s_LogLayout);

            // LoggingInterface stays null until this line runs.
            LoggingInterface = new LoggingUIInterface(s_LogFileName, s_LoggingHierarchy);

            StartLoggingInformation();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        public static void InitialiseLoggingForCommandLine()
        {
            InitialiseLogging();
            ConfigureConsoleAppender(s_LoggingHierarchy, s_LogLayout);
        }

        private static void ConfigureFileAppender(Hierarchy loggerHierarchy, PatternLayout layout, string logFileName)
        {
            // Rolls by date: each day writes to a file named after the product and yyyy_MM_dd with
            // a .log extension, appending across runs. MinimalLock holds the file only during each
            // write, and ImmediateFlush writes every line straight to disk.
            var roller = new RollingFileAppender
                             {
                                 File = logFileName,
                                 ImmediateFlush = true,
                                 AppendToFile = true,
                                 RollingStyle = RollingFileAppender.RollingMode.Date,
                                 DatePattern = string.Format(@"'{0}-'yyyy_MM_dd'.log'", DocumentationOptions.ProductNameAndMajorVersion),
                                 MaxSizeRollBackups = 30,
                                 MaximumFileSize = "50mb",
                                 LockingModel = new FileAppender.MinimalLock(),
                                 Name = "RollingFileAppender",
                                 Layout = layout,
                                 StaticLogFileName = false
                             };

            // ActivateOptions applies the properties set above and must run before the appender is
            // attached.
            roller.ActivateOptions();
            BasicConfigurator.Configure(loggerHierarchy, roller);
        }

        private static void ConfigureSystemEventAppender(Hierarchy loggerHierarchy, PatternLayout layout)
        {
            var sourceToUse = DocumentationOptions.ProductNameAndMajorVersion;
            try
            {
                // Checking or creating an event source can fail without administrative rights. Any
                // failure here is written to Trace, and logging continues without the event log
                // appender.
                if (!EventLog.SourceExists(sourceToUse))
                {
                    EventLog.CreateEventSource(sourceToUse, "ZalriLio Software");
                }

                var eventLogAppender = new EventLogAppender
                                           {
                                               Name = "EventLogAppender",
                                               Layout = layout,
                                               ApplicationName = sourceToUse,
                                           };
                // Only Error and higher levels reach the event log.
                eventLogAppender.AddFilter(new LevelRangeFilter {LevelMin = Level.Error});
                eventLogAppender.ActivateOptions();
                BasicConfigurator.Configure(loggerHierarchy, eventLogAppender);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Could not create EventLogAppender for {0}:\r\n{1}", sourceToUse, ex));
            }
        }

        private static void ConfigureConsoleAppender(Hierarchy loggerHierarchy, PatternLayout layout)
        {
            var consoleAppender = new ConsoleAppender {Name = "ConsoleAppender", Layout = layout};
            consoleAppender.ActivateOptions();
            BasicConfigurator.Configure(loggerHierarchy, consoleAppender);
        }

        private static void StartLoggingInformation()
        {
            // The entry assembly is null when the process was started from unmanaged code, so the
            // module name stays "Unknown" and the assembly details are skipped.
            var moduleName = "Unknown";
            var entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly != null)
            {
                moduleName = Path.GetFileName(entryAssembly.Location);
            }

            s_Log.LogInformation(string.Format("Starting new session - {0}", moduleName));

            if (entryAssembly != null)
            {
                s_Log.LogInformation(string.Format("Location '{0}'", entryAssembly.Location));
                s_Log.LogInformation(string.Format("Image Runtime '{0}'", entryAssembly.ImageRuntimeVersion));
                s_Log.LogInformation(string.Format("Full Name '{0}'", entryAssembly.FullName));
            }
        }

        /// <summary>
        /// Only logs; the runtime still continues its normal handling of the exception. Objects
        /// that are not Exception instances carry no stack trace of their own, so they are logged
        /// by their string form along with the current stack.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exceptionObject = e.ExceptionObject;
            if (exceptionObject is Exception)
            {
                var ex = exceptionObject as Exception;
                s_Log.LogError(ex, string.Format("LogService caught unhandled exception in AppDomain: '{0}'", ex.Message));
            }
            else
            {
                s_Log.LogError(string.Format("LogServer caught unhandled non-CLR exception in AppDomain: '{0}'", exceptionObject));
                s_Log.LogError(string.Format("Stack trace when notified of non-CLR exception:\r\n{0}", Environment.StackTrace));
            }
        }
    }
}

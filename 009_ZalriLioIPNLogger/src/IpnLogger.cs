/*
 * Wraps the shared Logger with a front end for each component. Each instance holds a component
 * name and turns its Trace through Fatal calls into Logger.Log entries, prefixing the text with
 * the calling thread's name or managed id. Static state holds one level shared by all instances. A
 * one-time setup registers a file logger plus a system event logger for Warn, Error and Fatal.
 * Instances are created and cached by IpnLogManager.
 */
using System;
using System.Diagnostics;
using System.Threading;
using JetBrains.Annotations;
using ZalriLio.Shared.Utils.Logging;
using FileLogger = ZalriLio.Shared.Utils.Logging.FileLogger;

namespace ZalriLio.IPNLogger
{
    public class IpnLogger
    {
	    public static void Initialize(string logFilePath)
        {
            InitializeInternal(logFilePath);
        }

        public static void Initialize()
        {
            InitializeInternal(null);
        }

        /// <summary>
        /// Only the first call does anything; later calls are ignored, even with a different path.
        /// Logger and the new file logger both take the current s_Level, so a Level set before this
        /// call carries into them.
        /// </summary>
        private static void InitializeInternal(string logFilePath)
        {
            if (s_Initialized == false)
            {
                s_Initialized = true;
                var applicationName = Process.GetCurrentProcess().ProcessName;
                Logger.Initialize(applicationName, s_Level);

                // A null or empty path picks the FileLogger constructor that takes no path.
                FileLogger fileLogger = String.IsNullOrEmpty(logFilePath) ? new FileLogger(s_Level) : new FileLogger(logFilePath, s_Level);
                Logger.Loggers.Add(fileLogger);
                // The event logger gets the fixed combination Warn|Error|Fatal rather than
                // s_Level.
                Logger.Loggers.Add(new SystemEventLogger(LogLevel.Warn | LogLevel.Error | LogLevel.Fatal));
            }
        }

        internal IpnLogger(string componentName)
        {
            m_ComponentName = componentName;
        }

        /// <summary>
        /// The setter stores the value and then pushes it to every logger currently in
        /// Logger.Loggers. This replaces any level those loggers were created with, including the
        /// event logger's.
        /// </summary>
        internal static LogLevel Level
        {
            get
            {
                return s_Level;
            }
            set
            {
                s_Level = value;
                foreach (ILogger logger in Logger.Loggers)
                {
                    logger.Level = s_Level;
                }
            }
        }

        /// <summary>
        /// The component name is passed to Logger separately, and the thread prefix is added to the
        /// text.
        /// </summary>
        private void Log(LogLevel level, string message)
        {
            Logger.Log(level, m_ComponentName, FormatMessageWithExtraInfo(message));
        }

        private void Log(LogLevel level, Exception e, string message)
        {
            Logger.Log(level, m_ComponentName, e, FormatMessageWithExtraInfo(message));
        }

        /// <summary>
        /// Each public method runs string.Format before logging, whatever the level. Literal braces
        /// in message must be doubled, and a placeholder with no matching argument throws
        /// FormatException.
        /// </summary>
        [StringFormatMethod("message")]
        public void Trace(string message, params object[] args)
        {
            Log(LogLevel.Trace, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Trace(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Trace, e, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Debug(string message, params object[] args)
        {
            Log(LogLevel.Debug, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Debug(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Debug, e, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Info(string message, params object[] args)
        {
            Log(LogLevel.Info, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Info(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Info, e, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Warn(string message, params object[] args)
        {
            Log(LogLevel.Warn, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Warn(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Warn, e, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Error(string message, params object[] args)
        {
            Log(LogLevel.Error, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Error(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Error, e, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Fatal(string message, params object[] args)
        {
            Log(LogLevel.Fatal, string.Format(message, args));
        }

        [StringFormatMethod("message")]
        public void Fatal(Exception e, string message, params object[] args)
        {
            Log(LogLevel.Fatal, e, string.Format(message, args));
        }

        /// <summary>
        /// On a thread named "Worker", "started" becomes "Worker:started"; on an unnamed thread
        /// with managed id 7 it becomes "#7:started".
        /// </summary>
        private static string FormatMessageWithExtraInfo(string message)
        {
            return ThreadName() + ":" + message;
        }

        private static string ThreadName()
        {
            var currentThread = Thread.CurrentThread;
            if (!string.IsNullOrEmpty(currentThread.Name))
                return currentThread.Name;
            return "#" + currentThread.ManagedThreadId;
        }

        /// <summary>
        /// Starts at All and is shared by every instance until Level is set.
        /// </summary>
        private static LogLevel s_Level = LogLevel.All;
        private readonly string m_ComponentName;
        /// <summary>
        /// Set to true at the start of the first InitializeInternal call.
        /// </summary>
        private static bool s_Initialized = false;
    }
}

/*
 * Hands out one shared IpnLogger per name from a lock-guarded dictionary and forwards the global
 * level to IpnLogger. It logs unhandled AppDomain and thread exceptions at Warn through its own
 * logger, and reports the file name of the first registered file-based logger. The static
 * constructor hooks the AppDomain event after the static fields are set.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZalriLio.Shared.Utils.Logging;

namespace ZalriLio.IPNLogger
{
	public static class IpnLogManager
	{
		/// <summary>
		/// Static field initializers run before this body, so s_LogManagerLogger already exists
		/// when the handler is attached.
		/// </summary>
		static IpnLogManager()
		{
			AppDomain.CurrentDomain.UnhandledException += OnAppDomainUnhandledException;
		}

        public static LogLevel Level
		{
            get { return IpnLogger.Level; }
			set { IpnLogger.Level = value; }
		}

        public static IpnLogger GetLogger<T>()
		{
			return GetLogger(typeof (T));
		}

        public static IpnLogger GetLogger(Type type)
		{
			return GetLogger(type.FullName);
		}

        public static IpnLogger GetLogger(string name)
		{
			// The lock makes the check-then-insert step atomic, so two threads asking for the same
			// name receive the same instance. A null name makes the dictionary throw.
			Monitor.Enter(s_Lock);
			try
			{
				if (!s_Loggers.ContainsKey(name))
					s_Loggers[name] = new IpnLogger(name);

				return s_Loggers[name];
			}
			finally
			{
				Monitor.Exit(s_Lock);
			}
		}

        private static void OnAppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception)
            {
                var exception = (Exception)e.ExceptionObject;
                s_LogManagerLogger.Warn(exception, "Unhandled Exception: {0}.  IsTerminating : {1}", exception.Message, e.IsTerminating);
            }
            else
                s_LogManagerLogger.Warn("Unhandled non exception {0}.  IsTerminating : {1}", e.ExceptionObject, e.IsTerminating);
        }

        public static void OnApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            s_LogManagerLogger.Warn(e.Exception, "Thread exception occurred");
        }

        /// <summary>
        /// Scans Logger.Loggers in order and returns the first FileLoggerBase whose Filename is
        /// non-null. It yields false and null when there is none.
        /// </summary>
        public static bool TryGetLogFileName(out string logFileName)
        {
            foreach (ILogger logger in Logger.Loggers)
            {
                var fileBasedLogger = logger as FileLoggerBase;

                if (fileBasedLogger != null && fileBasedLogger.Filename != null)
                {
                    logFileName = fileBasedLogger.Filename;
                    return true;
                }
            }

            logFileName = null;
            return false;
        }

        /// <summary>
        /// s_Lock and s_Loggers must stay declared above s_LogManagerLogger. Initializers run in
        /// textual order, so otherwise GetLogger would run with a null lock and dictionary.
        /// </summary>
        private static readonly object s_Lock = new object();

        private static readonly Dictionary<string, IpnLogger> s_Loggers = new Dictionary<string, IpnLogger>();

        private static readonly IpnLogger s_LogManagerLogger = GetLogger(typeof(IpnLogManager));        
	}
}

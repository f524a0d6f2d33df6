/*
 * Lets a logging menu change log4net verbosity: each LoggingUiLevel maps to a root level on the
 * supplied hierarchy, and the chosen level is kept so it can be read back. The class also exposes
 * the log file's name and folder.
 */
using System.IO;
using log4net;
using log4net.Repository.Hierarchy;
using ZalriLio.Shared.Controls.LoggingSystemMenu;

namespace ZalriLio.SQLDoc.Engine.Logging
{
	public class LoggingUIInterface : ILoggingUIInterface
	{
        private readonly Hierarchy m_LoggerHierarchy;

        public LoggingUIInterface(string logFileName, Hierarchy loggingHierarchy)
		{
            // Assigned before UpdateLogLevels runs, because that method dereferences the
            // hierarchy.
            m_LoggerHierarchy = loggingHierarchy;
            LogFileName = logFileName;

			//Default set the logging to an 'error' level
			UpdateLogLevels(LoggingUiLevel.ExceptionsOnly);
		}

	    public void UpdateLogLevels(LoggingUiLevel level)
		{
		    LoggingUiLevel = level;

		    // A level not listed here is still stored, but the root level stays as it was.
		    switch (level)
			{
				case LoggingUiLevel.ExceptionsOnly:
                    m_LoggerHierarchy.Root.Level = log4net.Core.Level.Error;
					break;
                case LoggingUiLevel.DisableLogging:
                    m_LoggerHierarchy.Root.Level = log4net.Core.Level.Off;
					break;
				case LoggingUiLevel.VerboseOperation:
                    m_LoggerHierarchy.Root.Level = log4net.Core.Level.Finest;  
					break;
                case LoggingUiLevel.ExceedingsConnectionTimeout:
                    m_LoggerHierarchy.Root.Level = log4net.Core.Level.Warn;
					break;
			}

			ILog logger = LogManager.GetLogger("Logging");
			// Debug ranks below Error, Warn and Off, so this message is dropped unless verbose
			// logging is chosen or the "Logging" logger has its own level.
			logger.Debug("Current Logging levels enabled: " + level);
		}

        /// <summary>
        /// For a log file name of "logs\doc.log", this gives "logs".
        /// </summary>
        public string LogFolder => Path.GetDirectoryName(LogFileName);
        public string LogFileName { get; }
        public bool HasFileLogger => true;
        public LoggingUiLevel LoggingUiLevel { get; private set; }
    }
}

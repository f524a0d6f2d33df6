using System;
using System.Globalization;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// A sink writing one line a message (plus the exception, if any) to a file; Filename is null
    /// when no file could be set up.
    /// </summary>
    public abstract class FileLoggerBase : ILogger
    {
        protected FileLoggerBase(LogLevel level)
        {
            Level = level;
        }

        public LogLevel Level { get; set; }

        public string Filename { get; protected set; }

        public void Write(LogLevel level, string component, Exception exception, string message)
        {
            if (Filename == null)
                return;
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                + " [" + level + "] " + component + ": " + message + Environment.NewLine;
            if (exception != null)
                line += exception + Environment.NewLine;
            Append(line);
        }

        protected abstract void Append(string text);
    }
}

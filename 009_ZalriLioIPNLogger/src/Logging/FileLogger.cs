/*
 * Prepares a log file when constructed and appends each formatted line to it. If making the path
 * absolute or creating its folder throws, Filename stays null, so the base class drops every
 * message and the failure shows only on trace output.
 */
using System;
using System.IO;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// Appends to the given file, or by default to &lt;local application data&gt;/ZalriLio/Logs/&lt;app&gt;.log,
    /// app being the name given to Logger.Initialize.
    /// </summary>
    public class FileLogger : FileLoggerBase
    {
        public FileLogger(LogLevel level)
            : this(DefaultPath(), level)
        {
        }

        public FileLogger(string path, LogLevel level)
            : base(level)
        {
            try
            {
                // A relative path resolves against the current directory.
                string fullPath = Path.GetFullPath(path);
                Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
                Filename = fullPath;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("No log file at " + path + ": " + e.Message);
            }
        }

        protected override void Append(string text)
        {
            // Each call opens, appends and closes the file, creating it when missing.
            File.AppendAllText(Filename, text);
        }

        private static string DefaultPath()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (String.IsNullOrEmpty(folder))
                folder = Path.GetTempPath();
            // Read at construction, so a logger built before Logger.Initialize writes to
            // ZalriLio.log.
            string name = String.IsNullOrEmpty(Logger.ApplicationName) ? "ZalriLio" : Logger.ApplicationName;
            return Path.Combine(folder, "ZalriLio", "Logs", name + ".log");
        }
    }
}

/*
 * Maps messages from the migrations tooling onto log levels and splits each message into lines.
 * Detailed goes to verbose and info to info, while warnings and every error form go to warning.
 */
using System;

namespace ZalriLio.DLMAutomation.ReadyRoll
{
    internal partial class ReadyRollOutputLogger
    {
        public void Detailed(string message)
        {
            OutputWithLinesSplit(message, _log.Verbose);
        }

        public void Info(string message)
        {
            OutputWithLinesSplit(message, _log.Info);
        }

        public void Warn(string message)
        {
            OutputWithLinesSplit(message, _log.Warning);
        }

        public void Warn(string filePath, string message)
        {
            Warn(string.IsNullOrEmpty(filePath) ? message : $"{filePath}: {message}");
        }

        public void Error(string message)
        {
            Warn(message);
        }

        public void Error(string message, Exception e)
        {
            // Only e.Message is appended, on a new line; the stack trace and inner exceptions are
            // left out, and a null exception leaves the message unchanged.
            Warn(e == null ? message : $"{message}{Environment.NewLine}{e.Message}");
        }

        public void UnexpectedException(string message, Exception e, string filePath = null)
        {
            Warn(filePath, e == null ? message : $"{message}{Environment.NewLine}{e.Message}");
        }
    }
}

/*
 * Records an error message together with its file path and the line and column where it occurred.
 * Line and column default to zero.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api.Exceptions
{
    [Serializable]
    public sealed class FileErrorInfo
    {
        public FileErrorInfo(string filePath, string message, int line = 0, int column = 0)
        {
            FilePath = filePath;
            Message = message;
            Line = line;
            Column = column;
        }

        /// <summary>
        /// Copies the message, line and column from an error found without a path and attaches the
        /// given file path.
        /// </summary>
        public FileErrorInfo(string filePath, AnonymousFileErrorInfo anonymousFileErrorInfo)
        {
            FilePath = filePath;
            Line = anonymousFileErrorInfo.Line;
            Column = anonymousFileErrorInfo.Column;
            Message = anonymousFileErrorInfo.Message;
        }

        public string FilePath { get; }

        public string Message { get; }

        public int Line { get; }

        public int Column { get; }
    }
}

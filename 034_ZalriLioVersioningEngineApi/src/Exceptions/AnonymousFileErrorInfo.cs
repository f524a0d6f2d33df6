/*
 * Records an error message and its position but no file path. Line and column default to zero, and
 * FileErrorInfo can attach a path later.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api.Exceptions
{
    [Serializable]
    public sealed class AnonymousFileErrorInfo
    {
        public AnonymousFileErrorInfo(string message, int line = 0, int column = 0)
        {
            Message = message;
            Line = line;
            Column = column;
        }

        public string Message { get; }

        public int Line { get; }

        public int Column { get; }
    }
}

/*
 * Extends the logger with build messages that name a file, optionally adding line, column or
 * exception.
 */
using System;

namespace ZalriLio.Versioning.Engine.Api
{
    public interface IBuildOutput: ILogger
    {
        void Error(string filePath, string message, int line = 0, int column = 0);

        void Warn(string filePath, string message);

        void UnexpectedException(string message, Exception e, string filePath = null);
    }
}

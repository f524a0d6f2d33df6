using System;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// A sink that Logger hands each message to when the message's level is in the sink's Level mask.
    /// </summary>
    public interface ILogger
    {
        LogLevel Level { get; set; }

        void Write(LogLevel level, string component, Exception exception, string message);
    }
}

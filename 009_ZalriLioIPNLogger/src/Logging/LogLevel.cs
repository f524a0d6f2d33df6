using System;

namespace ZalriLio.Shared.Utils.Logging
{
    /// <summary>
    /// Message levels; a sink's Level is a mask of the levels it writes.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        Trace = 1,
        Debug = 2,
        Info = 4,
        Warn = 8,
        Error = 16,
        Fatal = 32,
        All = Trace | Debug | Info | Warn | Error | Fatal
    }
}

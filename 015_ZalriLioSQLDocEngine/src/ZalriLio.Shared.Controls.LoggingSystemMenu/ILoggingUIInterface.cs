namespace ZalriLio.Shared.Controls.LoggingSystemMenu
{
    /// <summary>
    /// What a logging menu needs from the program: the log file and a way to change the level.
    /// </summary>
    public interface ILoggingUIInterface
    {
        void UpdateLogLevels(LoggingUiLevel level);

        string LogFolder { get; }

        string LogFileName { get; }

        bool HasFileLogger { get; }

        LoggingUiLevel LoggingUiLevel { get; }
    }
}

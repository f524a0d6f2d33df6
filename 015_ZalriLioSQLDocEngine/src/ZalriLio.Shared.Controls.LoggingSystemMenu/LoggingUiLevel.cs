namespace ZalriLio.Shared.Controls.LoggingSystemMenu
{
    /// <summary>
    /// The members take the values 0 to 3 in the order declared.
    /// </summary>
    public enum LoggingUiLevel
    {
        DisableLogging,
        ExceptionsOnly,
        ExceedingsConnectionTimeout,
        VerboseOperation
    }
}

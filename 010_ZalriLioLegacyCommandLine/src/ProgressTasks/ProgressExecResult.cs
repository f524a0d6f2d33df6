namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// How a run of progress tasks ended; Running is what a run that does not block returns.
    /// </summary>
    public enum ProgressExecResult
    {
        Success,
        Cancelled,
        Failed,
        Running
    }
}

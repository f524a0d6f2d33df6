namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// A long-running operation: the one watching it sets Status to hear progress reports, and may
    /// ask it to stop with CancelOperation.
    /// </summary>
    public interface ICancellable
    {
        /// <summary>
        /// Called by the operation for each progress report; null when nobody listens.
        /// </summary>
        StatusEventHandler Status { get; set; }

        /// <summary>
        /// Asks the operation to stop at its next check.
        /// </summary>
        void CancelOperation();
    }
}

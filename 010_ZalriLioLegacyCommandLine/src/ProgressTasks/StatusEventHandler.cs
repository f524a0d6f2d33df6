namespace ZalriLio.Legacy.ProgressTasks
{
    /// <summary>
    /// Receives a progress report.
    /// </summary>
    public delegate void StatusEventHandler(object sender, StatusEventArgs e);
}

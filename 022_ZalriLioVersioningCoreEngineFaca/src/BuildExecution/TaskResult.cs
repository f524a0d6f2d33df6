namespace ZalriLio.Versioning.Core.BuildExecution
{
    /// <summary>
    /// Whether a task succeeded; what went wrong is reported through the build output.
    /// </summary>
    public class TaskResult
    {
        public bool Succeeded { get; set; }
    }
}

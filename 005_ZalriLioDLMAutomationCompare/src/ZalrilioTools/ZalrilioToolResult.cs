namespace ZalriLio.DLMAutomation.Compare.ZalrilioTools
{
    /// <summary>
    /// How a command-line tool ended: its exit code and what it wrote to its error output. A run
    /// succeeds when it exits 0, or with the tool's "identical" code where it has one, and wrote
    /// no error output.
    /// </summary>
    public class ZalrilioToolResult
    {
        private readonly int? _identicalExitCode;

        public ZalrilioToolResult(int exitCode, string errorOutput, int? identicalExitCode)
        {
            ExitCode = exitCode;
            ErrorOutput = errorOutput ?? "";
            _identicalExitCode = identicalExitCode;
        }

        public int ExitCode { get; }

        public string ErrorOutput { get; }

        public bool AreDatabasesIdentical => ExitCode == _identicalExitCode;

        public bool IsSuccess => ErrorOutput == "" && (ExitCode == 0 || AreDatabasesIdentical);
    }
}

namespace ZalriLio.DLMAutomation.Shared.Process
{
    /// <summary>
    /// One line that a process wrote, and whether it came on its error output.
    /// </summary>
    public sealed class ProcessMessage
    {
        public ProcessMessage(string text, bool isError)
        {
            Text = text;
            IsError = isError;
        }

        public string Text { get; }

        public bool IsError { get; }

        public override string ToString()
        {
            return Text;
        }
    }
}

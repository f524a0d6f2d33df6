using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Shared.Process
{
    /// <summary>
    /// The program to start and its command line. The command line is guarded, so ToString, which
    /// a log may show, gives it masked.
    /// </summary>
    public sealed class ProcessStartArguments
    {
        public ProcessStartArguments(string fileName, GuardedString arguments)
        {
            Guard.ArgumentNotNull(fileName, nameof(fileName));
            Guard.ArgumentNotNull(arguments, nameof(arguments));

            FileName = fileName;
            Arguments = arguments;
        }

        public string FileName { get; }

        public GuardedString Arguments { get; }

        public override string ToString()
        {
            return $"\"{FileName}\" {Arguments}";
        }
    }
}

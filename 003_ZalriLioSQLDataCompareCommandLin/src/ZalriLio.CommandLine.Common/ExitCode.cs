namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// The process exit code, kept by the legacy command-line library: the first nonzero code set
    /// stays.
    /// </summary>
    public static class ExitCode
    {
        public static ZalriLio.Legacy.CommandLine.ExitCodes Value
        {
            get { return ZalriLio.Legacy.CommandLine.ExitCode.Value; }
            set { ZalriLio.Legacy.CommandLine.ExitCode.Value = value; }
        }
    }
}

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// The exit codes of the legacy command-line library that the programs name.
    /// </summary>
    public static class ExitCodes
    {
        public const ZalriLio.Legacy.CommandLine.ExitCodes UnhandledException = ZalriLio.Legacy.CommandLine.ExitCodes.UnhandledException;
    }
}

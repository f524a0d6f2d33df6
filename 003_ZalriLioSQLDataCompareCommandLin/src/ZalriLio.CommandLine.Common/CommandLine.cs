using System.IO;
using ZalriLio.Legacy.CommandLine;

namespace ZalriLio.CommandLine.Common
{
    /// <summary>
    /// The command line of a program, handed on to the legacy command-line library's parser.
    /// </summary>
    public static class CommandLine
    {
        /// <summary>
        /// Parses args against the XML spec and prints the product title line; with /help it
        /// prints the help and returns null. A fault in the arguments sets the exit code and throws
        /// CommandLineException.
        /// </summary>
        public static Parameters ParseCommandLine(Stream spec, string[] args)
        {
            return ZalriLio.Legacy.CommandLine.CommandLine.ParseCommandLine(spec, args, true);
        }

        public static void Dispose()
        {
            ZalriLio.Legacy.CommandLine.CommandLine.Dispose();
        }
    }
}

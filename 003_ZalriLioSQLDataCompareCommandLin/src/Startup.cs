/*
 * Parses the arguments against an XML spec embedded in the Runner assembly and runs a Runner with
 * the result. Exceptions set the unhandled-exception exit code and are logged, and the
 * command-line helper is disposed on every exit path.
 */
using System;
using System.Reflection;
using System.Resources;
using ZalriLio.CommandLine.Common;

namespace ZalriLio.SQLDataCompare.CommandLine
{
    public class Startup
    {
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                var assembly = Assembly.GetAssembly(typeof(Runner));
                var parameters = ZalriLio.CommandLine.Common.CommandLine.ParseCommandLine(assembly.GetManifestResourceStream("ZalriLio.SQLDataCompare.CommandLine.SQLDataCompareCmdLineSpec.xml"), args);
                // A null result skips running, but the finally block still disposes.
                if (parameters == null)
                {
                    return;
                }
                
                var runner = new Runner(parameters);
                runner.Run();
            }
            catch (Exception exception)
            {
                ExitCode.Value = ExitCodes.UnhandledException;
                Logger.UnhandledException(exception);
            }
            finally
            {
                ZalriLio.CommandLine.Common.CommandLine.Dispose();
            }
        }
    }
}

/*
 * A base class for command-line entry points: a subclass supplies DoLicensing and calls Start.
 * Start sets up logging and the usage helper, logs the arguments with passwords masked, and runs a
 * CommandProcessor on the licensed parameters. Exceptions that escape are logged and set
 * ExitCodes.UnhandledException. Command-line cleanup and the wait for usage events happen on every
 * path, including a licensing refusal.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using log4net;
using ZalriLio.BackupReader;
using ZalriLio.Legacy.CommandLine;
using ZalriLio.SQLDoc.Engine;
using ZalriLio.SQLDoc.Engine.Logging;
using ZalriLio.SQLDoc.Engine.Usage;
using ZalriLio.Usage.Client.Licensing;
using LegacyCommandLine = ZalriLio.Legacy.CommandLine.CommandLine;

namespace ZalriLio.SQLDoc.CommandLine
{
    public abstract class Startup
    {
        private static readonly ILog s_Log = LogManager.GetLogger("CommandLine");

        /// <summary>
        /// Created in Start before DoLicensing runs, so licensing callbacks can report through it.
        /// LicenceStateCheckedCallback does not check for null, so it needs Start to have created
        /// the helper first.
        /// </summary>
        private SQLDocApplicationUsageHelper m_ApplicationUsageHelper;

        /// <summary>
        /// Returning null ends Start without processing; a non-null result is handed to
        /// CommandProcessor.
        /// </summary>
        protected abstract Parameters DoLicensing(string[] args);

        protected void Start(string[] args, string usageProductId, string hostingAppName)
        {
            try
            {
                LogService.InitialiseLoggingForCommandLine();
                m_ApplicationUsageHelper = new SQLDocApplicationUsageHelper(usageProductId, Assembly.GetExecutingAssembly().GetName().Version, hostingAppName);
                Thread.CurrentThread.Name = "Main";
                s_Log.Info("Arguments: " + string.Join(" ", HidePasswords(args)));

                Parameters parameters = DoLicensing(args);
                if (parameters == null)
                {
                    return;
                }

                CommandProcessor processor = new CommandProcessor(parameters);
                processor.Run(m_ApplicationUsageHelper);
            }
            catch (SQLDocException ex)
            {
                ExitCode.Value = ExitCodes.UnhandledException;
                // The message of a SQLDocException is printed to standard output. If logging
                // itself throws, the stack trace is printed too.
                try
                {
                    s_Log.Info("SQL Doc Exception", ex);
                    Console.WriteLine(ex.Message);
                }
                catch
                {
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }
            }
            catch (Exception ex)
            {
                ExitCode.Value = ExitCodes.UnhandledException;
                // Other exceptions reach the console only when logging them fails, and then they
                // go to standard error.
                try
                {
                    s_Log.Error("Unhandled Exception", ex);
                }
                catch
                {
                    Console.Error.WriteLine(ex.Message);
                    Console.Error.WriteLine(ex.StackTrace);
                }
            }
            finally
            {
                LegacyCommandLine.Dispose();
                m_ApplicationUsageHelper?.WaitForEventsToBeSent();
            }
        }

        /// <summary>
        /// Masks each password switch in a copy, leaving the caller's array untouched. The switch
        /// name is found by stripping leading slashes or dashes and cutting at the first ':' or
        /// '=', then compared ignoring case. So "-Password=x" and "/password:x" both become
        /// "/password:********".
        /// </summary>
        private static string[] HidePasswords(string[] args)
        {
            string[] shown = (string[])args.Clone();
            for (int i = 0; i < shown.Length; i++)
            {
                string arg = shown[i];
                if (string.IsNullOrEmpty(arg))
                {
                    continue;
                }
                string name = arg.TrimStart('/', '-');
                int separator = name.IndexOfAny(new[] { ':', '=' });
                if (separator >= 0)
                {
                    name = name.Substring(0, separator);
                }
                if (string.Equals(name, Arguments.PASSWORD, StringComparison.OrdinalIgnoreCase))
                {
                    shown[i] = "/" + Arguments.PASSWORD + ":********";
                }
            }
            return shown;
        }

        protected void ReportLicenceInfo(string serialNumber, LegacyLicenseState legacyLicenseState)
        {
            m_ApplicationUsageHelper?.ReportLegacyLicenceInfo(serialNumber, legacyLicenseState);
        }

        protected void LicenceStateCheckedCallback(IDictionary<string, object> identifiableinformation, IDictionary<string, object> nonidentifiableinformation)
        {
            m_ApplicationUsageHelper.LicenceStateCheckedCallback(identifiableinformation, nonidentifiableinformation);
        }

        protected Parameters ParseParameters(string[] args)
        {
            // The switch spec is read from a resource embedded in the assembly holding
            // CommandProcessor. If the resource name does not match, GetManifestResourceStream
            // returns null.
            return LegacyCommandLine.ParseCommandLine(
                Assembly.GetAssembly(typeof(CommandProcessor)).GetManifestResourceStream("ZalriLio.SQLDoc.CommandLine.SQLDocCmdLineSpec.xml"),
                args,
                true);
        }

        private static void ForceAssemblyReferences()
        {
            new BackupSet();
        }
    }
}

/*
 * Routes build-event messages to the warning, verbose or debug log level by passing the message,
 * its event and the chosen log method to LogLines.
 */
using System;
using Microsoft.Build.Framework;

namespace ZalriLio.DLMAutomation.MsBuild
{
    internal sealed partial class MsBuildTaskLogger
    {
        private void WriteWarning(string message, BuildEventArgs e)
        {
            LogLines(message, e, _log.Warning);
        }

        private void WriteVerbose(string message, BuildEventArgs e)
        {
            LogLines(message, e, _log.Verbose);
        }

        private void WriteDebug(string message, BuildEventArgs e)
        {
            LogLines(message, e, _log.Debug);
        }
    }
}

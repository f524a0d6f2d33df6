using System;
using ZalriLio.DLMAutomation.Compare.Compare.Exceptions;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Logging;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
    /// <summary>
    /// Runs licensing actions through the comparison runner.
    /// </summary>
    public class LicensingFacade : ILicensingFacade
    {
        private readonly ILog _log;
        private readonly ICompareRunner _compareRunner;

        public LicensingFacade(ICompareRunner compareRunner, ILog log)
        {
            Guard.ArgumentNotNull(compareRunner, "compareRunner");
            Guard.ArgumentNotNull(log, "log");

            _log = log;
            _compareRunner = compareRunner;
        }

        /// <summary>
        /// Each call returns an action with its own flag; once a line starting with the separator
        /// is seen, neither that line nor any later line is logged.
        /// </summary>
        private Action<string> CreateTruncatedLogAction()
        {
            var logOutput = true;
            return (line =>
                    {
                        if (logOutput)
                        {
                            if (line.StartsWith("======================================================"))
                            {
                                logOutput = false;
                            }
                            else
                            {
                                _log.Debug(line); // if runner tries to write more text, don't.
                            }
                        }
                    });
        }
    }
}

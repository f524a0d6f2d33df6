/*
 * Activates or deactivates the machine's serial number by running the compare tool with licensing
 * arguments. Each run sends output lines up to a separator line to the debug log and collects the
 * lines after it as details. On failure, those details, the tool's error output and a
 * troubleshooting text built from the exit code go into a TerminatingException. Only activation
 * maps the insufficient-permission exit code to its own error.
 */
using System;
using System.Collections.Generic;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Logging;
using ZalriLio.DLMAutomation.Shared.Security;

namespace ZalriLio.DLMAutomation.Compare.Compare
{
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
        /// SQL Compare activates the serial for the machine; a refusal ends in a terminating error
        /// carrying the tool's error output, what its exit code means, and the output it wrote
        /// after its separator line.
        /// </summary>
        public void ActivateSerialNumber(string serialNumber)
        {
            Guard.ArgumentNotNull(serialNumber, "serialNumber");

            // Filled by the output callback during the run and read only when the command fails.
            var details = new List<string>();
            var result = RunLicensingCommand(CompareArgumentsBuilder.ActivateSerialNumber(serialNumber), details);
            if (result.IsSuccess)
            {
                _log.Info("Serial number activated.");
                return;
            }
            // Checked only after success is ruled out; every other failure falls through to the
            // general activation error.
            if (result.ExitCode == InsufficientPermissionExitCode)
            {
                throw TerminatingException.New(ZalriLioToolErrors.SerialNumberActivationInsufficientPrivileges, null, serialNumber);
            }
            throw TerminatingException.New(ZalriLioToolErrors.SerialNumberActivationError, null, serialNumber, serialNumber,
                result.ErrorOutput, GetTroubleshooting(result), string.Join(Environment.NewLine, details));
        }

        public void DeactivateSerialNumber()
        {
            var details = new List<string>();
            var result = RunLicensingCommand(CompareArgumentsBuilder.DeactivateSerialNumber(), details);
            if (result.IsSuccess)
            {
                _log.Info("Serial number deactivated.");
                return;
            }
            throw TerminatingException.New(ZalriLioToolErrors.SerialNumberDeactivationError, null, null,
                result.ErrorOutput, GetTroubleshooting(result), string.Join(Environment.NewLine, details));
        }

        /// <summary>
        /// Exit code that activation maps to the insufficient-privileges error.
        /// </summary>
        private const int InsufficientPermissionExitCode = 77;

        /// <summary>
        /// The output up to the separator goes to the debug log; the lines after it are kept in
        /// details.
        /// </summary>
        private ZalrilioToolResult RunLicensingCommand(GuardedString arguments, List<string> details)
        {
            var logAction = CreateTruncatedLogAction();
            // The flag is set after the check, so the separator line itself is neither kept in
            // details nor logged by the truncated action; only later lines go into details, while
            // the second callback logs every line it receives.
            var separatorSeen = false;
            return _compareRunner.RunCompare(arguments, line =>
            {
                if (separatorSeen)
                {
                    details.Add(line);
                }
                separatorSeen = separatorSeen || line.StartsWith("======================================================");
                logAction(line);
            }, line => _log.Debug(line));
        }

        private static string GetTroubleshooting(ZalrilioToolResult result)
        {
            // An exit code of 0 without success has no code to explain, so the error output is
            // used as is; otherwise the message for that code is looked up with empty output and
            // formatted with the executable name, the code and an empty string.
            if (result.ExitCode == 0) return result.ErrorOutput;
            var error = ZalriLioToolErrors.GetErrorForCompareErrorResult(new ZalrilioToolResult(result.ExitCode, "", null), "SQLCompare.exe");
            return string.Format(error.ErrorMessage, "SQLCompare.exe", result.ExitCode, "");
        }

        private Action<string> CreateTruncatedLogAction()
        {
            // Each call creates a fresh flag, so separate runs share no truncation state; once the
            // separator arrives, it and every later line are left out of the log.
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

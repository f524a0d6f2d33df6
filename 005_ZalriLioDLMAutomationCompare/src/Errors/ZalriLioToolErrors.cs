/*
 * Maps failed runs of external command-line tools to error definitions that callers can raise.
 * Each of the three GetErrorFor methods checks that the result is a failure and looks up its exit
 * code in a static table for that tool. Unknown codes fall back to CompareUnhandledExitCode. When
 * the run wrote error output, the method builds a new error whose message adds a section for that
 * output. The tables reference the static error fields declared above them, so their textual order
 * matters; the remaining fields are standalone definitions for missing executables, test
 * prerequisites, serial-number activation, cleanup and dashboard failures.
 */
using ZalriLio.DLMAutomation.Compare.ZalrilioTools;
using ZalriLio.DLMAutomation.Compare.SchemaSources;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using System.Collections.Generic;
using System.Net;

namespace ZalriLio.DLMAutomation.Compare.Errors
{
    public static class ZalriLioToolErrors
    {
        /// <summary>
        /// Each not-found error takes one argument, placed into {0} after a line break, which the
        /// message presents as the list of places that were searched; the trailing true is the
        /// reporting flag, the same parameter passed by name as shouldBeReported further down.
        /// </summary>
        public static readonly Error<string> SQLCompareNotFound = new Error<string>("SQLCompareNotFound",
            "SQLCompare.exe couldn't be found in any of the expected locations:\r\n{0}", true);
        public static readonly Error<string> SQLDataCompareNotFound = new Error<string>("SQLDataCompareNotFound",
            "SQLDataCompare.exe couldn't be found in any of the expected locations:\r\n{0}", true);
        public static readonly Error<string> SQLDataGeneratorNotFound = new Error<string>("SQLDataGeneratorNotFound",
            "SQLDataGenerator.exe couldn't be found in any of the expected locations:\r\n{0}", true);
        public static readonly Error<string> SQLDocNotFound = new Error<string>("SQLDocNotFound",
            "SQLDoc.exe couldn't be found in any of the expected locations:\r\n{0}", true);
        public static readonly Error<string> ReadyRollTargetsNotFound = new Error<string>("ReadyRollTargetsNotFound",
            "ReadyRoll.Data.Schema.SSDT.targets couldn't be found in any of the expected locations:\r\n{0}", true);
        /// <summary>
        /// These three pass shouldBeReported: false by name; StoredProcedureNotFound's message is
        /// just {0}, so its single argument becomes the whole text.
        /// </summary>
        public static readonly Error<string> ClrNotEnabled = new Error<string>("ClrNotEnabled", "CLR needs to be enabled on the server ({0}) to run tSQLt tests. As shown by http://tsqlt.org/user-guide/quick-start/", shouldBeReported: false);
        public static readonly Error<string> TSQLTNotPresent = new Error<string>("TSQLTNotPresent", "tSQLt needs to be installed to run the tests on {0}.", shouldBeReported: false);
        public static readonly Error<string> StoredProcedureNotFound = new Error<string>("StoredProcedureNotFound", "{0}", shouldBeReported: false);

        /// <summary>
        /// Fallback for all three lookup methods when an exit code has no table entry, so the
        /// data-generator and documentation paths also return this Compare-named error. It is the
        /// only exit-code error whose text prints {1}; the others write their code number into the
        /// text and leave {1} unused. Example: exit code 999 from any tool, with 999 as the int?
        /// argument, reads "... terminated with the exit code 999." and is reported because its
        /// flag is true.
        /// </summary>
        public static readonly Error<string, int?, string> CompareUnhandledExitCode = new Error<string, int?, string>("CompareUnhandledExitCode",
            "{0} terminated with the exit code {1}.", true);

        public static readonly Error SerialNumberActivationInsufficientPrivileges = new Error("SerialNumberActivationInsufficientPrivileges",
            "You need administrative privileges to activate serial numbers.", false);
        /// <summary>
        /// The activation error takes four strings, placed in order as the serial number, the error
        /// text, troubleshooting text and where to find more information; deactivation has the same
        /// shape minus the serial number, and neither is reported.
        /// </summary>
        public static readonly Error<string, string, string, string> SerialNumberActivationError = new Error<string, string, string, string>("SerialNumberActivationError",
            "Activation of DLM Automation serial number {0} failed.\r\nError: {1}\r\nTroubleshooting: {2}\r\nMore information: {3}", false);
        public static readonly Error<string, string, string> SerialNumberDeactivationError = new Error<string, string, string>("SerialNumberDeactivationError",
            "Deactivation of DLM Automation serial number failed.\r\nError: {0}\r\nTroubleshooting: {1}\r\nMore information: {2}", false);

        /// <summary>
        /// Reached when a result that is not IsSuccess still carries exit code 0, since all three
        /// tables map 0 to this entry.
        /// </summary>
        public static readonly Error<string, int?, string> SuccessWithErrorOutput = new Error<string, int?, string>("SuccessWithErrorOutput",
            "{0} terminated with the exit code 0: Success, but with error output.", false);
        /// <summary>
        /// From here to UnhandledException every error has the &lt;string, int?, string&gt; shape
        /// the lookup tables hold: {0} takes the first argument, and each message states its own
        /// exit code in the text.
        /// </summary>
        public static readonly Error<string, int?, string> GeneralErrorCode = new Error<string, int?, string>("GeneralErrorCode",
            "{0} terminated with the exit code 1: General error. \r\nSee the log information above for more details.", true);
        public static readonly Error<string, int?, string> IllegalArgumentDuplication = new Error<string, int?, string>("IllegalArgumentDuplication",
            "{0} terminated with the exit code 3: Illegal argument duplication. \r\nAn argument that should only appear once was used multiple times. See the log information above for more details.", true);
        public static readonly Error<string, int?, string> UnsatisfiedArgumentDependency = new Error<string, int?, string>("UnsatisfiedArgumentDependency",
            "{0} terminated with the exit code 8: Unsatisfied argument dependency. \r\nEither an argument was missing, or two incompatible arguments were used. \r\nCall the command with a valid set of arguments.", true);
        public static readonly Error<string, int?, string> ValueOutOfRange = new Error<string, int?, string>("ValueOutOfRange",
            "{0} terminated with the exit code 32: Value out of range. \r\nThe value provided for an argument was not in the range of valid values.", true);
        public static readonly Error<string, int?, string> ValueOverflow = new Error<string, int?, string>("ValueOverflow",
            "{0} terminated with the exit code 33: Value overflow. \r\nThe value provided for an argument was too large.", true);
        public static readonly Error<string, int?, string> InvalidValue = new Error<string, int?, string>("InvalidValue",
            "{0} terminated with the exit code 34: Invalid value. \r\nThe value provided for an argument wasn't valid.", true);
        public static readonly Error<string, int?, string> InvalidLicense = new Error<string, int?, string>("InvalidLicense",
            "{0} terminated with the exit code 35: Invalid license. \r\nThe software license or trial period has expired.", false);
        /// <summary>
        /// Codes 61, 62, 63 and 79 are keys only in the compare table; the data-generator table has
        /// none of them, so there they fall back to CompareUnhandledExitCode, and the documentation
        /// table maps 63 to DocError and lacks the rest.
        /// </summary>
        public static readonly Error<string, int?, string> CompareDeploymentWarnings = new Error<string, int?, string>("CompareDeploymentWarnings",
            "{0} terminated with the exit code 61: Deployment warnings. \r\nSQL Compare encountered serious warnings that apply to the deployment.", false);
        public static readonly Error<string, int?, string> CompareHighLevelParserError = new Error<string, int?, string>("CompareHighLevelParserError",
            "{0} terminated with the exit code 62: High level parser error. \r\nEncountered high level errors when parsing a scripts folder.", false);
        public static readonly Error<string, int?, string> CompareDatabasesIdentical = new Error<string, int?, string>("CompareDatabasesIdentical",
            "{0} terminated with the exit code 63: Databases identical. \r\nThe databases being compared are identical, or no objects were included.", false);
        public static readonly Error<string, int?, string> CommandLineUsageError = new Error<string, int?, string>("CommandLineUsageError",
            "{0} terminated with the exit code 64: Command line usage error. \r\nThe command line was used incorrectly - for example, an incorrect flag may have been used.", true);
        public static readonly Error<string, int?, string> DataError = new Error<string, int?, string>("DataError",
            "{0} terminated with the exit code 65: Data error. \r\nRequired data is invalid or corrupt.", false);
        public static readonly Error<string, int?, string> ResourceUnavailable = new Error<string, int?, string>("ResourceUnavailable",
            "{0} terminated with the exit code 69: Resource unavailable. \r\nA required resource or service is unavailable.", false);
        public static readonly Error<string, int?, string> AnUnhandledExceptionOccurred = new Error<string, int?, string>("AnUnhandledExceptionOccurred",
            "{0} terminated with the exit code 70: An unhandled exception occurred. \r\nSee the log information above for more details.", true);
        public static readonly Error<string, int?, string> FailedToCreateReport = new Error<string, int?, string>("FailedToCreateReport",
            "{0} terminated with the exit code 73: Failed to create report.", true);
        public static readonly Error<string, int?, string> IOError = new Error<string, int?, string>("IOError",
            "{0} terminated with the exit code 74: I/O error. \r\nEncountered an error when trying to read from or write to a file.", false);
        public static readonly Error<string, int?, string> InsufficientPermission = new Error<string, int?, string>("InsufficientPermission",
            "{0} terminated with the exit code 77: Insufficient permission. \r\nThe action wasn't completed because the user doesn't have the necessary permissions.", false);
        public static readonly Error<string, int?, string> CompareDatabasesNotIdentical = new Error<string, int?, string>("CompareDatabasesNotIdentical",
            "{0} terminated with the exit code 79: Databases not identical. \r\nThe source and target databases were supposed to be identical, but were different.", false);
        /// <summary>
        /// Codes 100 to 103, and 200 to 203 below, are keys only in
        /// DataGeneratorExitCodeToErrorLookup; from the other two tools they fall back to
        /// CompareUnhandledExitCode.
        /// </summary>
        public static readonly Error<string, int?, string> DataGeneratorNoTablesIncluded = new Error<string, int?, string>("DataGeneratorNoTablesIncluded",
            "{0} terminated with the exit code 100: Failed due no tables being included.", false);
        public static readonly Error<string, int?, string> DataGeneratorErrorInProjectFile = new Error<string, int?, string>("DataGeneratorErrorInProjectFile",
            "{0} terminated with the exit code 101: Failed due an error in the project file.", false);
        public static readonly Error<string, int?, string> DataGeneratorErrorInTable = new Error<string, int?, string>("DataGeneratorErrorInTable",
            "{0} terminated with the exit code 102: Failed due an error in a table to be generated.", false);
        public static readonly Error<string, int?, string> DataGeneratorErrorInField = new Error<string, int?, string>("DataGeneratorErrorInField",
            "{0} terminated with the exit code 103: Failed due an error in a field to be generated.", false);
        public static readonly Error<string, int?, string> SQLServerError = new Error<string, int?, string>("SQLServerError",
            "{0} terminated with the exit code 126: Failed due to a SQL Server error.", false);
        public static readonly Error<string, int?, string> CtrlBreak = new Error<string, int?, string>("CtrlBreak",
            "{0} terminated with the exit code 130: Ctrl-Break. \r\nTerminated due to a Ctrl-Break.", false);
        public static readonly Error<string, int?, string> DataGeneratorFatalExecutionError = new Error<string, int?, string>("DataGeneratorFatalExecutionError",
            "{0} terminated with the exit code 200: Fatal execution error.", false);
        public static readonly Error<string, int?, string> DataGeneratorExecutionError = new Error<string, int?, string>("DataGeneratorExecutionError",
            "{0} terminated with the exit code 201: Execution error.", false);
        public static readonly Error<string, int?, string> DataGeneratorCommandLineError = new Error<string, int?, string>("DataGeneratorCommandLineError",
            "{0} terminated with the exit code 202: Command line error.", false);
        public static readonly Error<string, int?, string> DataGeneratorApplicationException = new Error<string, int?, string>("DataGeneratorApplicationException",
            "{0} terminated with the exit code 203: Application exception.", false);
        /// <summary>
        /// Used for exit code 400 by the compare and data-generator tables; the documentation table
        /// maps 400 to DocCommandLineArgumentError instead.
        /// </summary>
        public static readonly Error<string, int?, string> CompareBadRequest = new Error<string, int?, string>("CompareBadRequest",
            "{0} terminated with the exit code 400: Bad request. \r\nThe command line arguments arguments aren't executable. For example, you may have provided two mutually exclusive switches.", true);
        public static readonly Error<string, int?, string> NotLicensed = new Error<string, int?, string>("NotLicensed",
            "{0} terminated with the exit code 402: Not licensed. \r\nEither activate your license, or contect sales@vendor.example for a trial extension or to purchase a license.", false);
        public static readonly Error<string, int?, string> ActivationCancelledByUser = new Error<string, int?, string>("ActivationCancelledByUser",
            "{0} terminated with the exit code 499: Activation cancelled by user. \r\nActivation was cancelled because the cancel button was pressed.", true);
        public static readonly Error<string, int?, string> UnhandledException = new Error<string, int?, string>("UnhandledException",
            "{0} terminated with the exit code 500: An unhandled exception occurred. \r\nSee the log information above for more details.", true);
        /// <summary>
        /// DocError reuses exit code 63, which the compare table gives to
        /// CompareDatabasesIdentical, so the same number reads differently depending on which
        /// GetErrorFor method handles it; this and DocCommandLineArgumentError are keyed only in
        /// DocExitCodeToErrorLookup.
        /// </summary>
        public static readonly Error<string, int?, string> DocError = new Error<string, int?, string>("DocError",
            "{0} terminated with the exit code 63: An error occured. \r\nSee the log information above for more details.", true);
        public static readonly Error<string, int?, string> DocCommandLineArgumentError = new Error<string, int?, string>("DocCommandLineArgumentError",
            "{0} terminated with the exit code 400: The command line arguments cannot be properly executed. \r\nSee the log information above for more details.", true);

        /// <summary>
        /// Turns a failed run of the tool named by executable into the error to raise. The table
        /// lookup gives the base error. If the run wrote any error output, a copy is built whose
        /// message adds a section ending in placeholder {2} for that output, and only then does a
        /// non-null overrideReport replace the reporting flag. Without error output, the table
        /// entry comes back unchanged and overrideReport has no effect. Example: code 61 with
        /// output and executable "tool.exe" gives the deployment-warnings text plus "\r\ntool.exe
        /// produced this error output:\r\n{2}", reported only if overrideReport is true.
        /// </summary>
        public static Error<string, int?, string> GetErrorForCompareErrorResult(ZalrilioToolResult zalrilioToolResult, string executable, bool? overrideReport = null)
        {
            Guard.ArgumentNotNull(zalrilioToolResult, "ZalrilioToolResult");
            // A successful result is rejected by this guard, so callers must check IsSuccess
            // before asking for an error.
            Guard.ArgumentSatisfies(!zalrilioToolResult.IsSuccess, "ZalrilioToolResult", "Cannot obtain an Error instance for a successful ZalrilioToolResult.");

            Error<string, int?, string> ret;
            // On a miss, TryGetValue leaves ret null and the fallback replaces it at once, so ret
            // is not null past this block.
            if (!CompareExitCodeToErrorLookup.TryGetValue(zalrilioToolResult.ExitCode, out ret))
            {
                ret = CompareUnhandledExitCode;
            }

            // Only an exactly empty string skips the extra section; output that is just whitespace
            // or a line break still adds it.
            if (zalrilioToolResult.ErrorOutput != "")
            {
                // In the interpolated string {{2}} becomes a literal {2}, so the new message keeps
                // the base message's own placeholders and gains a slot for the third argument,
                // which none of the base messages use.
                var errorMessageWithFullRuntimeOutput = $"{ret.ErrorMessage}\r\n{executable} produced this error output:\r\n{{2}}";
                // A new Error is built rather than changing ret, so the shared table entry keeps
                // its plain message for later calls; the error id is carried over, so both
                // variants share one id.
                ret = new Error<string, int?, string>(ret.ErrorId, errorMessageWithFullRuntimeOutput, overrideReport ?? ret.ShouldBeReported);
            }

            return ret;
        }

        /// <summary>
        /// Same flow as the compare method, but it uses the data-generator table and a fixed
        /// executable name in the added text, and it has no override: the reporting flag always
        /// comes from the table entry or the fallback.
        /// </summary>
        public static Error<string, int?, string> GetErrorForDataGeneratorErrorResult(ZalrilioToolResult zalrilioToolResult)
        {
            Guard.ArgumentNotNull(zalrilioToolResult, "ZalrilioToolResult");
            Guard.ArgumentSatisfies(!zalrilioToolResult.IsSuccess, "ZalrilioToolResult", "Cannot obtain an Error instance for a successful ZalrilioToolResult.");

            Error<string, int?, string> ret;
            if (!DataGeneratorExitCodeToErrorLookup.TryGetValue(zalrilioToolResult.ExitCode, out ret))
            {
                // Unknown codes, including the compare-only 61, 62, 63, 70 and 79, land on the
                // compare fallback error.
                ret = CompareUnhandledExitCode;
            }

            if (zalrilioToolResult.ErrorOutput != "")
            {
                var errorMessageWithFullRuntimeOutput = $"{ret.ErrorMessage}\r\nSQLDataGenerator.exe produced this error output:\r\n{{2}}";
                ret = new Error<string, int?, string>(ret.ErrorId, errorMessageWithFullRuntimeOutput, ret.ShouldBeReported);
            }

            return ret;
        }

        /// <summary>
        /// Documentation-tool counterpart: its table differs from the compare one at 63 and 400 and
        /// lacks 61, 62 and 79, the added section names the documentation executable, and like the
        /// data-generator method it takes no reporting override.
        /// </summary>
        public static Error<string, int?, string> GetErrorForDocErrorResult(ZalrilioToolResult zalrilioToolResult)
        {
            Guard.ArgumentNotNull(zalrilioToolResult, "ZalrilioToolResult");
            Guard.ArgumentSatisfies(!zalrilioToolResult.IsSuccess, "ZalrilioToolResult", "Cannot obtain an Error instance for a successful ZalrilioToolResult.");

            Error<string, int?, string> ret;
            if (!DocExitCodeToErrorLookup.TryGetValue(zalrilioToolResult.ExitCode, out ret))
            {
                ret = CompareUnhandledExitCode;
            }

            if (zalrilioToolResult.ErrorOutput != "")
            {
                var errorMessageWithFullRuntimeOutput = $"{ret.ErrorMessage}\r\nSQLDoc.exe produced this error output:\r\n{{2}}";
                ret = new Error<string, int?, string>(ret.ErrorId, errorMessageWithFullRuntimeOutput, ret.ShouldBeReported);
            }

            return ret;
        }

        /// <summary>
        /// Static initializers run in textual order, so these tables must stay below the error
        /// fields they reference; if moved above them, the entries would be stored as null and the
        /// lookups would return null errors.
        /// </summary>
        static readonly IDictionary<int, Error<string, int?, string>> CompareExitCodeToErrorLookup = new Dictionary<int, Error<string, int?, string>>
        {
            {0,   SuccessWithErrorOutput},
            {1,   GeneralErrorCode},
            {3,   IllegalArgumentDuplication},
            {8,   UnsatisfiedArgumentDependency},
            {32,  ValueOutOfRange},
            {33,  ValueOverflow},
            {34,  InvalidValue},
            {35,  InvalidLicense},
            {61,  CompareDeploymentWarnings},
            {62,  CompareHighLevelParserError},
            {63,  CompareDatabasesIdentical},
            {64,  CommandLineUsageError},
            {65,  DataError},
            {69,  ResourceUnavailable},
            {70,  AnUnhandledExceptionOccurred},
            {73,  FailedToCreateReport},
            {74,  IOError},
            {77,  InsufficientPermission},
            {79,  CompareDatabasesNotIdentical},
            {126, SQLServerError},
            {130, CtrlBreak},
            {400, CompareBadRequest},
            {402, NotLicensed},
            {499, ActivationCancelledByUser},
            {500, UnhandledException},
        };

        /// <summary>
        /// Shares the generic codes with the compare table but drops the compare-only 61, 62, 63,
        /// 70 and 79 and adds the 100 to 103 and 200 to 203 entries.
        /// </summary>
        static readonly IDictionary<int, Error<string, int?, string>> DataGeneratorExitCodeToErrorLookup = new Dictionary<int, Error<string, int?, string>>
        {
            {0,   SuccessWithErrorOutput},
            {1,   GeneralErrorCode},
            {3,   IllegalArgumentDuplication},
            {8,   UnsatisfiedArgumentDependency},
            {32,  ValueOutOfRange},
            {33,  ValueOverflow},
            {34,  InvalidValue},
            {35,  InvalidLicense},
            {64,  CommandLineUsageError},
            {65,  DataError},
            {69,  ResourceUnavailable},
            {73,  FailedToCreateReport},
            {74,  IOError},
            {77,  InsufficientPermission},
            {100, DataGeneratorNoTablesIncluded},
            {101, DataGeneratorErrorInProjectFile},
            {102, DataGeneratorErrorInTable},
            {103, DataGeneratorErrorInField},
            {126, SQLServerError},
            {130, CtrlBreak},
            {200, DataGeneratorFatalExecutionError},
            {201, DataGeneratorExecutionError},
            {202, DataGeneratorCommandLineError},
            {203, DataGeneratorApplicationException},
            {400, CompareBadRequest},
            {402, NotLicensed},
            {499, ActivationCancelledByUser},
            {500, UnhandledException},
        };
        
        /// <summary>
        /// Mirrors the compare table except that 63 and 400 point at the Doc-specific errors and
        /// 61, 62 and 79 are absent.
        /// </summary>
        private static readonly IDictionary<int, Error<string, int?, string>> DocExitCodeToErrorLookup = new Dictionary<int, Error<string, int?, string>>
        {
            {0,   SuccessWithErrorOutput},
            {1,   GeneralErrorCode},
            {3,   IllegalArgumentDuplication},
            {8,   UnsatisfiedArgumentDependency},
            {32,  ValueOutOfRange},
            {33,  ValueOverflow},
            {34,  InvalidValue},
            {35,  InvalidLicense},
            {63,  DocError},
            {64,  CommandLineUsageError},
            {65,  DataError},
            {69,  ResourceUnavailable},
            {70,  AnUnhandledExceptionOccurred},
            {73,  FailedToCreateReport},
            {74,  IOError},
            {77,  InsufficientPermission},
            {126, SQLServerError},
            {130, CtrlBreak},
            {400, DocCommandLineArgumentError},
            {402, NotLicensed},
            {499, ActivationCancelledByUser},
            {500, UnhandledException},
        };

        /// <summary>
        /// Unlike the exit-code errors, this one takes a DatabaseConnection as {0}, so its text
        /// depends on how that object formats as a string; {1} and {2} hold the error text and
        /// stack trace.
        /// </summary>
        public static readonly Error<DatabaseConnection, string, string> UnableToCleanExistingDatabase = new Error<DatabaseConnection, string, string>(
            "UnableToCleanExistingDatabase", "Failed to clean the {0}. \r\nError: {1}\r\nStack Trace: {2}", false);

        /// <summary>
        /// One argument, shown in quotes as the path of the project file that was not found; not
        /// reported.
        /// </summary>
        public static Error<string> DataGeneratorProjectFileNotFound = new Error<string>("DataGeneratorProjectFileNotFound", "Can't find the SQL Data Generator Project file '{0}'.", false);

        /// <summary>
        /// {0} is an int and {1} an HttpStatusCode, so for example 404 and HttpStatusCode.NotFound
        /// format as "404 (NotFound)".
        /// </summary>
        public static Error<int, HttpStatusCode> DashboardUnexpectedError = new Error<int, HttpStatusCode>("DashboardUnexpectedError",
            "Failed with unexpected HTTP status code {0} ({1}).", false);

        /// <summary>
        /// Takes two strings, shown as the error and its detail, with a period added after each.
        /// </summary>
        public static Error<string, string> DashboardGeneralError = new Error<string, string>("DashboardGeneralError",
            "Failed with error {0}. {1}.", false);
    }
}

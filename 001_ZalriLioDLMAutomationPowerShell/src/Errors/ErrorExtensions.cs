/*
 * Converts domain error definitions into PowerShell ErrorRecord objects. A static dictionary gives
 * each listed ErrorBase a PowerShell ErrorCategory, sorting tool exit failures, connection and
 * path problems, comparison mismatches, package faults and bad arguments into the nearest
 * category. GetErrorCategory looks an error up, falling back to NotSpecified. ToErrorRecord fills
 * the error's message template with caller arguments, appends a suffix taken from the exception,
 * and builds a record carrying the error's ID and category. TerminatingException reaches
 * ToErrorRecord through a separate one-line extension.
 */
using System.Collections.Generic;
using System.Management.Automation;
using ZalriLio.DLMAutomation.Compare;
using ZalriLio.DLMAutomation.Compare.Errors;
using ZalriLio.DLMAutomation.Shared;
using ZalriLio.DLMAutomation.Shared.Errors;
using ZalriLio.DLMAutomation.Shared.Extensions;

namespace ZalriLio.DLMAutomation.PowerShell.Errors
{
    internal static class ErrorExtensions
    {
        /// <summary>
        /// The entries use indexer assignment rather than Add, so listing a key twice does not
        /// throw; the later entry silently replaces the earlier one. Lookups depend on whatever
        /// equality ErrorBase defines, so an error object missing from this list yields
        /// NotSpecified. Similar names can map differently. Missing-tool errors such as
        /// SQLCompareNotFound become NotInstalled, while StoredProcedureNotFound becomes
        /// InvalidData and PathNotFound becomes ObjectNotFound. Schema and static data mismatches
        /// become InvalidResult, but CompareDatabasesNotIdentical becomes InvalidOperation.
        /// CtrlBreak and ActivationCancelledByUser both become OperationStopped. Several entries
        /// map explicitly to NotSpecified, which returns the same value as leaving them out.
        /// </summary>
        private static readonly IDictionary<ErrorBase, ErrorCategory> CategoryMap = new Dictionary<ErrorBase, ErrorCategory>
            {
                [CoreErrors.UnhandledException] = ErrorCategory.NotSpecified,
                [CoreErrors.ProjectTypeNotSupported] = ErrorCategory.NotImplemented,

                // Errors raised by the command line tools
                [ZalriLioToolErrors.SQLCompareNotFound] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.SQLDataCompareNotFound] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.SQLDataGeneratorNotFound] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.SQLDocNotFound] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.ReadyRollTargetsNotFound] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.CompareUnhandledExitCode] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.SuccessWithErrorOutput] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.GeneralErrorCode] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.IllegalArgumentDuplication] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.UnsatisfiedArgumentDependency] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.ValueOutOfRange] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.ValueOverflow] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.InvalidValue] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.InvalidLicense] = ErrorCategory.PermissionDenied,
                [ZalriLioToolErrors.CompareDeploymentWarnings] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.CompareHighLevelParserError] = ErrorCategory.ParserError,
                [ZalriLioToolErrors.CompareDatabasesIdentical] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.CommandLineUsageError] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.DataError] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.ResourceUnavailable] = ErrorCategory.ResourceUnavailable,
                [ZalriLioToolErrors.AnUnhandledExceptionOccurred] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.FailedToCreateReport] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.IOError] = ErrorCategory.DeviceError,
                [ZalriLioToolErrors.InsufficientPermission] = ErrorCategory.PermissionDenied,
                [ZalriLioToolErrors.CompareDatabasesNotIdentical] = ErrorCategory.InvalidOperation,
                [ZalriLioToolErrors.SQLServerError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.CtrlBreak] = ErrorCategory.OperationStopped,
                [ZalriLioToolErrors.CompareBadRequest] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.NotLicensed] = ErrorCategory.PermissionDenied,
                [ZalriLioToolErrors.ActivationCancelledByUser] = ErrorCategory.OperationStopped,
                [ZalriLioToolErrors.DataGeneratorNoTablesIncluded] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.DataGeneratorErrorInProjectFile] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.DataGeneratorErrorInTable] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.DataGeneratorErrorInField] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.DataGeneratorFatalExecutionError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.DataGeneratorExecutionError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.DataGeneratorCommandLineError] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.DataGeneratorApplicationException] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.DataGeneratorProjectFileNotFound] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.SerialNumberActivationInsufficientPrivileges] = ErrorCategory.PermissionDenied,
                [ZalriLioToolErrors.SerialNumberActivationError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.UnhandledException] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.UnableToCleanExistingDatabase] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.ClrNotEnabled] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.TSQLTNotPresent] = ErrorCategory.NotInstalled,
                [ZalriLioToolErrors.StoredProcedureNotFound] = ErrorCategory.InvalidData,
                [ZalriLioToolErrors.DocCommandLineArgumentError] = ErrorCategory.InvalidArgument,
                [ZalriLioToolErrors.DocError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.DashboardUnexpectedError] = ErrorCategory.NotSpecified,
                [ZalriLioToolErrors.DashboardGeneralError] = ErrorCategory.NotSpecified,

                [CoreErrors.DbConnectionSqlException] = ErrorCategory.ResourceUnavailable,
                [CoreErrors.DbConnectionUnspecifiedError] = ErrorCategory.ResourceUnavailable,
                [CoreErrors.DbServerConnectionSqlException] = ErrorCategory.ResourceUnavailable,
                [CoreErrors.DbServerConnectionUnspecifiedError] = ErrorCategory.ResourceUnavailable,
                [CoreErrors.DbConnectionStringMissingTheDataSourceValue] = ErrorCategory.SyntaxError,
                [CoreErrors.DbConnectionStringMissingTheInitialCatalogValue] = ErrorCategory.SyntaxError,
                [CoreErrors.PathNotFound] = ErrorCategory.ObjectNotFound,
                [CoreErrors.InvalidConnectionStringOrPathNotFound] = ErrorCategory.InvalidArgument,
                [CoreErrors.PackageIsNotAValidZipArchive] = ErrorCategory.InvalidData,
                [CoreErrors.SchemasAreNotIdentical] = ErrorCategory.InvalidResult,
                [CoreErrors.StaticDataIsNotIdentical] = ErrorCategory.InvalidResult,
                [CoreErrors.MigrationLogStateNotIdentical] = ErrorCategory.InvalidResult,
                [CoreErrors.SchemasAndStaticDataAreNotIdentical] = ErrorCategory.InvalidResult,
                [CoreErrors.FileAlreadyExists] = ErrorCategory.ResourceExists,
                [CoreErrors.DirectoryNotEmpty] = ErrorCategory.InvalidOperation,
                [CoreErrors.FileWithSameNameAsDirectoryAlreadyExists] = ErrorCategory.InvalidOperation,
                [CoreErrors.DirectoryWithSameNameAsFileAlreadyExists] = ErrorCategory.InvalidOperation,
                [CoreErrors.IsADirectoryNotAFile] = ErrorCategory.InvalidOperation,
                [PowershellErrors.CmdletDoesNotSupportZalrilioDatabaseProject] = ErrorCategory.InvalidArgument,
                [PowershellErrors.ExportOfMultipleDatabaseReleasesNotSupported] = ErrorCategory.NotImplemented,
                [PowershellErrors.ExportOfMultipleTestResultsNotSupported] = ErrorCategory.NotImplemented,
                [PowershellErrors.PathNotAFileSystemPath] = ErrorCategory.InvalidArgument,
                [PowershellErrors.ArgumentIsNullOrEmpty] = ErrorCategory.InvalidArgument,
                [PowershellErrors.InvalidConnectionString] = ErrorCategory.InvalidArgument,
                [PowershellErrors.UnsupportedArgumentType] = ErrorCategory.InvalidArgument,
                [PowershellErrors.NewReleaseRequiresTargetIsSingleDatabaseConnection] = ErrorCategory.InvalidArgument,
                [PowershellErrors.NewReleaseDoesNotSupportZalrilioDatabaseBuildArtifactAsTarget] = ErrorCategory.InvalidArgument,
                [CoreErrors.SyntaxErrorInUpdateScript] = ErrorCategory.ParserError,
                [CoreErrors.SqlScriptExecutionError] = ErrorCategory.NotSpecified,
                [CoreErrors.SchemaValidationError] = ErrorCategory.NotSpecified,
                [CoreErrors.DatabaseCleanError] = ErrorCategory.NotSpecified,
                [CoreErrors.TestBuildDatabaseError] = ErrorCategory.InvalidData,
                [CoreErrors.UpdateScriptFailure] = ErrorCategory.NotSpecified,
                [CoreErrors.ImportDlmDatabaseReleaseFailed] = ErrorCategory.ReadError,
                [CoreErrors.UpgradeDatabaseReleaseFailed] = ErrorCategory.ReadError,
                [CoreErrors.InvalidSqlCompareOptionsParameter] = ErrorCategory.InvalidArgument,
                [CoreErrors.ForbiddenAddDatabaseUseStatementOption] = ErrorCategory.InvalidArgument,
                [CoreErrors.LocalDbNotInstalled] = ErrorCategory.NotInstalled,
                [CoreErrors.LocalDbCorrupt] = ErrorCategory.ResourceUnavailable,
                [CoreErrors.AbortOnWarnings] = ErrorCategory.InvalidData,
                [CoreErrors.NuGetPublishFailure] = ErrorCategory.NotSpecified,
                [CoreErrors.InvalidNuGetDatabasePackage] = ErrorCategory.InvalidData,
                [CoreErrors.InvalidNuGetPackage] = ErrorCategory.InvalidData,
                [CoreErrors.InvalidBuildArtifact] = ErrorCategory.InvalidData,
                [CoreErrors.PathIsNotASupportedProject] = ErrorCategory.InvalidArgument,
                [CoreErrors.ReleaseArtifactGenerationFailure] = ErrorCategory.InvalidResult,
                [CoreErrors.ProjectCanNotBeRead] = ErrorCategory.ReadError,
                [CoreErrors.CanNotLocateASingleSqlProjFile] = ErrorCategory.ReadError,
                [CoreErrors.ReleaseExecutionFailure] = ErrorCategory.NotSpecified,
                [CoreErrors.InvalidReleaseArtifact] = ErrorCategory.InvalidData
            };

        /// <summary>
        /// Lets an error with no entry in CategoryMap still produce a usable record: its category
        /// is NotSpecified, with no exception thrown. Changing a category here changes the
        /// CategoryInfo that users and scripts see on the resulting ErrorRecord.
        /// </summary>
        public static ErrorCategory GetErrorCategory(this ErrorBase error)
        {
            // Checking ContainsKey first stops the indexer from throwing KeyNotFoundException for
            // unmapped errors. The dictionary is hashed twice when a key is present. A null error
            // makes ContainsKey throw ArgumentNullException.
            return !CategoryMap.ContainsKey(error) ? ErrorCategory.NotSpecified : CategoryMap[error];
        }

        /// <summary>
        /// targetObject is stored unchanged on the record. messageFormatArgs must match the
        /// placeholders in the error's message template in count and position. Errors declared with
        /// no generic arguments take none. Errors declared as Error&lt;string&gt; or
        /// Error&lt;string, string&gt; need one or two.
        /// </summary>
        public static ErrorRecord ToErrorRecord(this ErrorBase error, System.Exception exception, object targetObject, params object[] messageFormatArgs)
        {
            // string.Format throws FormatException when the template names an index beyond the
            // supplied arguments. Extra arguments are ignored. A template with no placeholders is
            // returned as is, and the exception-derived suffix is then concatenated onto it.
            var errorMessage = string.Format(error.ErrorMessage, messageFormatArgs) + exception.GetLocalArgumentsSuffix();
            // The category is looked up once here and used in both branches below, so a record's
            // category never depends on whether an exception was supplied.
            var category = GetErrorCategory(error);
            // With an exception, the record wraps that exception, and ErrorDetails replaces the
            // text shown to the user with the formatted message. Without one, the formatted
            // message becomes the message of a new ApplicationException, and ErrorDetails is not
            // set. Either way the user sees the formatted text, and the record carries the error's
            // ID and the mapped category.
            return exception != null ? new ErrorRecord(exception, error.ErrorId, category, targetObject) { ErrorDetails = new ErrorDetails(errorMessage) } : new ErrorRecord(new System.ApplicationException(errorMessage), error.ErrorId, category, targetObject);
        }
    }
}

/*
 * Declares the error definitions for the PowerShell layer as shared static instances, each built
 * from an ID, a message template and a boolean flag. The generic Error<string> and Error<string,
 * string> forms carry templates with placeholders, which ErrorExtensions.ToErrorRecord fills from
 * its format arguments. All nine instances appear as keys in ErrorExtensions' category map, so
 * they reach PowerShell with specific categories rather than NotSpecified.
 */
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.Errors
{
    public static class PowershellErrors
    {
        public static readonly Error ExportOfMultipleDatabaseReleasesNotSupported = new Error(
            "ExportOfMultipleDatabaseReleasesNotSupported",
            "You can't export multiple database releases at once through the pipeline InputObject parameter.", true);

        public static readonly Error PathNotAFileSystemPath = new Error(
            "PathNotAFileSystemPath", "The given path is not a file path.", false);

        public static readonly Error ExportOfMultipleTestResultsNotSupported = new Error(
            "ExportOfMultipleTestResultsNotSupported",
            "You can't export another TestResults object through the pipeline InputObject parameter.", true);

        public static readonly Error CmdletDoesNotSupportZalrilioDatabaseProject = new Error(
            "CmdletDoesNotSupportZalrilioDatabaseProject",
            "This cmdlet does not currently support Zalrilio Database Projects. If you would like to see this feature added, please email support@vendor.example", false);

        public static readonly Error NewReleaseRequiresTargetIsSingleDatabaseConnection = new Error(
            "NewReleaseRequiresTargetIsSingleDatabaseConnection",
            "To create a release for a Zalrilio Database Project, the Target parameter must be a single Database Connection.", false);

        public static readonly Error NewReleaseDoesNotSupportZalrilioDatabaseBuildArtifactAsTarget = new Error(
           "NewReleaseDoesNotSupportZalrilioDatabaseBuildArtifactAsTarget",
           "New release does not support Zalrilio Database Build Artifacts as a target parameter.", false);

        /// <summary>
        /// The single argument names the parameter. For "Path" the message reads "The specified
        /// value for the Path parameter can not be null or empty".
        /// </summary>
        public static readonly Error<string> ArgumentIsNullOrEmpty = new Error<string>(
            "ArgumentIsNullOrEmpty",
            "The specified value for the {0} parameter can not be null or empty", false);

        /// <summary>
        /// The placeholders run opposite to the argument order: the first argument is the rejected
        /// value and the second is the parameter name. For the arguments ("Server=x", "Target") the
        /// message reads "The specified value for the Target parameter is not a valid database
        /// connection string: 'Server=x'".
        /// </summary>
        public static readonly Error<string, string> InvalidConnectionString = new Error<string, string>("InvalidConnectionString", "The specified value for the {1} parameter is not a valid database connection string: '{0}'", false);

        public static readonly Error<string> UnsupportedArgumentType = new Error<string>(
            "UnsupportedArgumentType", "The {0} parameter does not support the type provided", false);
    }
}

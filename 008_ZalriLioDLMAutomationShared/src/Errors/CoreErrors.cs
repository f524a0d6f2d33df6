/*
 * Collects failures as static, read-only error descriptors, each with an id, a composite-format
 * message and a report flag. The generic arguments of each Error<...> give the types, in
 * placeholder order, of the values that the matching TerminatingException.New overload takes, so
 * placeholder {n} receives the (n+1)th typed argument. If a message's highest placeholder is
 * beyond the number of arguments given, string.Format throws when the exception is built.
 * Placeholders and type arguments therefore have to change together. Three descriptors set
 * shouldBeReported to true and all others set it to false.
 */
namespace ZalriLio.DLMAutomation.Shared.Errors
{
    /// <summary>
    /// Each id repeats its field name. Ids are plain strings, so nothing here stops two descriptors
    /// from sharing one.
    /// </summary>
    public static class CoreErrors
    {
        /// <summary>
        /// string.Format uses the exception's ToString() for {0}, so its type, message and stack
        /// trace all appear in the text.
        /// </summary>
        public static readonly Error<System.Exception> UnhandledException = new Error<System.Exception>(
            errorId: "UnhandledException",
            errorMessage: "An unhandled error occurred: {0}",
            shouldBeReported: true);

        /// <summary>
        /// {0} receives the operation name and {1} the project type. For example, ("Build", "X")
        /// gives "The operation: Build, is not currently supported for the project type: X".
        /// </summary>
        public static readonly Error<string, string> ProjectTypeNotSupported = new Error<string, string>(
            errorId: "ProjectTypeNotSupported",
            errorMessage: "The operation: {0}, is not currently supported for the project type: {1}",
            shouldBeReported: true);

        /// <summary>
        /// {0} is the path as given. The text names the two accepted input kinds.
        /// </summary>
        public static readonly Error<string> PathIsNotASupportedProject = new Error<string>(
            errorId: "PathIsNotASupportedProject",
            errorMessage: "The path {0} is not a Zalrilio Database Project (.sqlproj) nor a SQL Source Control scripts folder.",
            shouldBeReported: false);

        /// <summary>
        /// The argument order is the reverse of the text. The exception comes first but fills {0}
        /// at the end, and the parameter name comes second and fills {1}. For example, (ex,
        /// "Target") gives "...specified by the Target parameter: " followed by the exception text.
        /// </summary>
        public static readonly Error<System.Exception, string> DbConnectionUnspecifiedError = new Error<System.Exception, string>(
            errorId: "DbConnectionUnspecifiedError",
            errorMessage: "Couldn't connect to the database specified by the {1} parameter: {0}",
            shouldBeReported: false);

        /// <summary>
        /// Same message as DbConnectionUnspecifiedError, but {0} is already a string, so the caller
        /// picks the text shown.
        /// </summary>
        public static readonly Error<string, string> DbConnectionSqlException = new Error<string, string>(
            errorId: "DbConnectionSqlException",
            errorMessage: "Couldn't connect to the database specified by the {1} parameter: {0}",
            shouldBeReported: false);

        /// <summary>
        /// Server-level counterpart of DbConnectionSqlException with the same argument order: {0}
        /// is the detail and {1} the parameter name.
        /// </summary>
        public static readonly Error<string, string> DbServerConnectionSqlException = new Error<string, string>(
            errorId: "DbServerConnectionSqlException",
            errorMessage: "Couldn't connect to the server specified by the {1} parameter: {0}",
            shouldBeReported: false);

        public static readonly Error<System.Exception, string> DbServerConnectionUnspecifiedError = new Error<System.Exception, string>(
            errorId: "DbServerConnectionUnspecifiedError",
            errorMessage: "Couldn't connect to the server specified by the {1} parameter: {0}",
            shouldBeReported: false);

        /// <summary>
        /// Unlike the parameter-based connection errors, {0} is the target and {1} the detail. For
        /// example, ("server1", "timeout") gives "Couldn't connect to server1: timeout".
        /// </summary>
        public static readonly Error<string, string> GenericDbConnectionSqlException = new Error<string, string>(
            errorId: "GenericDbConnectionSqlException",
            errorMessage: "Couldn't connect to {0}: {1}",
            shouldBeReported: false);

        public static readonly Error<string> DbConnectionStringMissingTheInitialCatalogValue = new Error<string>(
            errorId: "DbConnectionStringMissingTheInitialCatalogValue",
            errorMessage: "The connection string of the {0} parameter is missing an 'Initial Catalog' value",
            shouldBeReported: false);

        public static readonly Error<string> DbConnectionStringMissingTheDataSourceValue = new Error<string>(
            errorId: "DbConnectionStringMissingTheDataSourceValue",
            errorMessage: "The connection string of the {0} parameter is missing a 'Data Source' value",
            shouldBeReported: false);

        /// <summary>
        /// {0} is quoted, so leading or trailing spaces in the path stay visible.
        /// </summary>
        public static readonly Error<string> PathNotFound = new Error<string>(
            errorId: "PathNotFound",
            errorMessage: "The specified path either doesn't exist or can't be accessed by the current Windows account: '{0}'",
            shouldBeReported: false);

        /// <summary>
        /// {0} is the rejected value and {1} the parameter name, even though the parameter name
        /// appears first in the text.
        /// </summary>
        public static readonly Error<string, string> InvalidConnectionStringOrPathNotFound = new Error<string, string>(
            errorId: "InvalidConnectionStringOrPathNotFound",
            errorMessage: "The specified value for the {1} parameter is neither a valid database connection string nor a path to an existing NuGet package file or scripts folder: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string, string> PackageIsNotAValidZipArchive = new Error<string, string>(
            errorId: "PackageIsNotAValidZipArchive",
            errorMessage: "The specified path for the {1} parameter can't be opened as a NuGet package or .zip file: '{0}'",
            shouldBeReported: false);

        /// <summary>
        /// Fits the dedicated three-string TerminatingException.New overload. For example,
        /// ("Pre-update check", "db1", "db2") gives "Pre-update check failed: db1 and db2 are
        /// different."
        /// </summary>
        public static readonly Error<string, string, string> SchemasAreNotIdentical = new Error<string, string, string>(
            errorId: "SchemasAreNotIdentical",
            errorMessage: "{0} failed: {1} and {2} are different.",
            shouldBeReported: false);

        /// <summary>
        /// Takes the same arguments as SchemasAreNotIdentical. The text adds static data as a
        /// possible cause.
        /// </summary>
        public static readonly Error<string, string, string> SchemasAndStaticDataAreNotIdentical = new Error<string, string, string>(
            errorId: "SchemasAndStaticDataAreNotIdentical",
            errorMessage: "{0} failed: {1} and {2} are different, or static data is different.",
            shouldBeReported: false);

        /// <summary>
        /// The \r\n breaks and four-space indents put each database on its own line. ErrorBase
        /// swaps \r\n for the platform newline.
        /// </summary>
        public static readonly Error<string, string> StaticDataIsNotIdentical = new Error<string, string>(
            errorId: "StaticDataIsNotIdentical",
            errorMessage: "Static data is different in these two databases:\r\n    {0}\r\n    {1}",
            shouldBeReported: false);

        /// <summary>
        /// Has no type arguments, so it goes through the New(Error, ...) overload with an empty
        /// argument array and the text is used as it stands.
        /// </summary>
        public static readonly Error MigrationLogStateNotIdentical = new Error(
            errorId: "MigrationLogStateNotIdentical",
            errorMessage: "Pre-update check failed: The state of the migration log table has changed since the release artifact was created.",
            shouldBeReported: false);

        public static readonly Error<string> FileAlreadyExists = new Error<string>(
            errorId: "FileAlreadyExists",
            errorMessage: "The file already exists and can't be overwritten: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> DirectoryNotEmpty = new Error<string>(
            errorId: "DirectoryNotEmpty",
            errorMessage: "The output directory isn't empty: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> FileWithSameNameAsDirectoryAlreadyExists = new Error<string>(
            errorId: "FileWithSameNameAsDirectoryAlreadyExists",
            errorMessage: "A file with the same name as the directory already exists, and can't be overwritten: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> DirectoryWithSameNameAsFileAlreadyExists = new Error<string>(
            errorId: "DirectoryWithSameNameAsFileAlreadyExists",
            errorMessage: "A directory with the same name as the file already exists and can't be overwritten: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> IsADirectoryNotAFile = new Error<string>(
            errorId: "IsADirectoryNotAFile",
            errorMessage: "Expected the file '{0}', but found a directory with the same name",
            shouldBeReported: false);

        public static readonly Error<string> SyntaxErrorInUpdateScript = new Error<string>(
            errorId: "SyntaxErrorInUpdateScript",
            errorMessage: "Parsing the update script failed: {0}",
            shouldBeReported: false);

        /// <summary>
        /// The message is just {0}, so the whole text shown comes from the caller. Braces inside
        /// that argument are not parsed again.
        /// </summary>
        public static readonly Error<string> SqlScriptExecutionError = new Error<string>(
            errorId: "SqlScriptExecutionError",
            errorMessage: "{0}",
            shouldBeReported: false);

        public static readonly Error<string> SchemaValidationError = new Error<string>(
            errorId: "SchemaValidationError",
            errorMessage: "Schema validation failed: {0}",
            shouldBeReported: false);

        public static readonly Error<string> DatabaseCleanError = new Error<string>(
            errorId: "DatabaseCleanError",
            errorMessage: "Failed to clean database: {0}",
            shouldBeReported: false);

        public static readonly Error<string> TestBuildDatabaseError = new Error<string>(
            errorId: "TestBuildDatabaseError",
            errorMessage: "Failed to build the test database: {0}",
            shouldBeReported: false);

        public static readonly Error<string> UpdateScriptFailure = new Error<string>(
            errorId: "UpdateScriptFailure",
            errorMessage: "Applying update script failed: {0}",
            shouldBeReported: false);

        public static readonly Error<string> SqlExecutionError = new Error<string>(
            errorId: "SqlExecutionError",
            errorMessage: "SQL script failed to execute: {0}",
            shouldBeReported: false);

        /// <summary>
        /// {0} is the source of the import and {1} the failure text.
        /// </summary>
        public static readonly Error<string, string> ImportDlmDatabaseReleaseFailed = new Error<string, string>(
            errorId: "ImportDlmDatabaseReleaseFailed",
            errorMessage: "Importing a database release from {0} failed: {1}",
            shouldBeReported: false);

        /// <summary>
        /// One of the three reported descriptors. {0} is the version being upgraded from, and the
        /// text itself carries no cause.
        /// </summary>
        public static readonly Error<string> UpgradeDatabaseReleaseFailed = new Error<string>(
            errorId: "UpgradeDatabaseReleaseFailed",
            errorMessage: "Upgrading a database release from version {0} to current version failed.",
            shouldBeReported: true);

        /// <summary>
        /// {0} is the offending option text, shown in quotes.
        /// </summary>
        public static readonly Error<string> InvalidSqlCompareOptionsParameter = new Error<string>(
            errorId: "InvalidSqlCompareOptionsParameter",
            errorMessage: "Invalid Compare option specified in SQLCompareOptions parameter: '{0}'",
            shouldBeReported: false);

        /// <summary>
        /// Fixed text with no placeholders. Like the other plain Error descriptors, it takes no
        /// arguments.
        /// </summary>
        public static readonly Error ForbiddenAddDatabaseUseStatementOption = new Error(
            errorId: "ForbiddenAddDatabaseUseStatementOption",
            errorMessage: "The AddDatabaseUseStatement Compare option is not supported as it may lead to an unexpected update of the wrong database.",
            shouldBeReported: false);

        public static readonly Error LocalDbNotInstalled = new Error(
            errorId: "LocalDbNotInstalled",
            errorMessage: "LocalDB is not installed on this machine. Either install LocalDB 11 or specify a temporary database server to be used instead.",
            shouldBeReported: false);

        /// <summary>
        /// The \r\n puts the underlying message on its own line.
        /// </summary>
        public static readonly Error<string> LocalDbCorrupt = new Error<string>(
            errorId: "LocalDbCorrupt",
            errorMessage: "Failed to set up LocalDB. Error message was:\r\n{0}",
            shouldBeReported: false);

        /// <summary>
        /// {0} is the warning text, placed between two line breaks. The message itself names the
        /// parameter value None that stops the abort.
        /// </summary>
        public static readonly Error<string> AbortOnWarnings = new Error<string>(
            errorId: "AbortOnWarnings",
            errorMessage: "There are warnings that have caused the operation to abort:\r\n{0}\r\nTo force the operation to succeed regardless of warnings, set the 'AbortOnWarningLevel' parameter to None.",
            shouldBeReported: false);

        public static readonly Error<string> InvalidNuGetDatabasePackage = new Error<string>(
            errorId: "InvalidNuGetDatabasePackage",
            errorMessage: "The NuGet package is not a valid database package: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> InvalidNuGetPackage = new Error<string>(
            errorId: "InvalidNuGetPackage",
            errorMessage: "The file is not a valid NuGet package: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> InvalidBuildArtifact = new Error<string>(
            errorId: "InvalidBuildArtifact",
            errorMessage: "The file or folder is not a valid build artifact: '{0}'",
            shouldBeReported: false);

        public static readonly Error<string> InvalidReleaseArtifact = new Error<string>(
            errorId: "InvalidReleaseArtifact",
            errorMessage: "The file or folder is not a valid release artifact: '{0}'",
            shouldBeReported: false);

        /// <summary>
        /// {0} follows a full stop, so it should read as a sentence of its own.
        /// </summary>
        public static readonly Error<string> NuGetPublishFailure = new Error<string>(
            errorId: "NuGetPublishFailure",
            errorMessage: "Cannot publish to NuGet feed. {0}",
            shouldBeReported: false);

        public static readonly Error<string> ReleaseArtifactGenerationFailure = new Error<string>(
            errorId: "ReleaseArtifactGenerationFailure",
            errorMessage: "Failed to generate release artifacts for {0}",
            shouldBeReported: false);

        public static readonly Error<string, string> ProjectCanNotBeRead = new Error<string, string>(
            errorId: "ProjectCanNotBeRead",
            errorMessage: "The project {0} can not be read: {1}",
            shouldBeReported: false);

        /// <summary>
        /// Takes no argument, so the message does not name the folder that was searched.
        /// </summary>
        public static readonly Error CanNotLocateASingleSqlProjFile = new Error(
            errorId: "CanNotLocateASingleSqlProjFile",
            errorMessage: "The Zalrilio Database Project folder does not contain a single .sqlproj file.",
            shouldBeReported: false);

        public static readonly Error<string> ReleaseExecutionFailure = new Error<string>(
            errorId: "ReleaseExecutionFailure",
            errorMessage: "Failed to execute the release for {0}",
            shouldBeReported: false);
    }
}

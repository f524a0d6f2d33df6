/*
 * Builds the message texts for import failures; callers wrap each one in a terminating error, and
 * each Get method only puts its arguments into fixed sentence text.
 */
namespace ZalriLio.DLMAutomation.Compare.Import
{
    internal static class ImportErrorMessages
    {
        /// <summary>
        /// Used when the metadata file is absent, which the importer checks before trying to read
        /// any other part.
        /// </summary>
        public const string ImportErrorNotAnUpdate = "Not recognised as a database release: ZalriLioUpdateMetadata.xml not found";
        public const string ImportErrorInvalidFilterFile = "Filter file is invalid.";

        public static string GetInvalidXmlErrorMessage(string fileName)
        {
            return $"Failed to parse XML in {fileName}";
        }

        public static string GetIncompatibleFormatErrorMessage(string expectedVersion, string actualVersion)
        {
            return $"Incompatible format. Expected version {expectedVersion} but found version {actualVersion}";
        }

        public static string GetUnrecognizableFormatErrorMessage(string version)
        {
            return $"Unrecognizable schema version '{version}'.";
        }

        /// <summary>
        /// The importer passes the version found in the file first and the supported version
        /// second, so the message reads as a downgrade from the newer file.
        /// </summary>
        public static string GetForwardIncompatabilityErrorMessage(string downgradeFromVersion, string downgradeToVersion)
        {
            return $"Cannot downgrade from schema version {downgradeFromVersion} to version {downgradeToVersion}.";
        }

        public static string GetInvalidTimestampErrorMessage(string timestampValue, string attributeName, string elementName, string fileName)
        {
            return $"Invalid timestamp value '{timestampValue}' of attribute {attributeName} for element {elementName} in {fileName}";
        }

        public static string GetInvalidFlagErrorMessage(string invalidBooleanValue, string elementName, string fileName)
        {
            return $"Invalid true/false value {invalidBooleanValue} for element {elementName} in {fileName}";
        }

        public static string GetUnrecognisedDescriptionTypeErrorMessage(string descriptionType, string attributeName, string elementName, string fileName)
        {
            return $"Unrecognised type value '{descriptionType}' of attribute {attributeName} for element {elementName} in {fileName}";
        }

        /// <summary>
        /// elementName is usually a slash path such as "databaseRelease/sourceState/description",
        /// so the message shows where the element was expected.
        /// </summary>
        public static string GetMissingElementErrorMessage(string elementName, string fileName)
        {
            return $"Unable to find element {elementName} in {fileName}";
        }

        public static string GetMissingAttributeErrorMessage(string attributeName, string elementName, string fileName)
        {
            return $"Unable to find attribute {attributeName} for element {elementName} in {fileName}";
        }

        public static string GetFileNotFoundErrorMessage(string fileName)
        {
            return $"File not found: {fileName}";
        }

        public static string GetDirectoryNotFoundErrorMessage(string folderName)
        {
            return $"Folder not found: {folderName}";
        }

        public static string GetFileAccessDeniedErrorMessage(string fileName)
        {
            return $"Access denied to file: {fileName}";
        }

        /// <summary>
        /// Used when the file's schema version is older than the supported one; fromVersion is the
        /// raw attribute text.
        /// </summary>
        public static string GetNoUpgradePathExistsErrorMessage(string fromVersion, string toVersion)
        {
            return $"Unable to upgrade from version {fromVersion} to version {toVersion}.";
        }
    }
}

/*
 * Holds the noun strings used to build cmdlet names. Prefixed names are formed by joining
 * DlmPrefix and a noun, for example "Dlm" + "SerialNumber" gives "DlmSerialNumber".
 */
namespace ZalriLio.DLMAutomation.PowerShell
{
    public static class Nouns
    {
        public const string DlmPrefix = "Dlm";
        public const string DatabaseConnection = "DatabaseConnection";
        public const string DatabasePackage = "DatabasePackage";
        public const string DatabaseRelease = "DatabaseRelease";
        public const string DatabaseDocumentation = "DatabaseDocumentation";

        public const string SerialNumber = "SerialNumber";

        /// <summary>
        /// Already a full noun, so it is used without DlmPrefix.
        /// </summary>
        public const string ZalrilioDlmSerialNumber = "ZalrilioDlmSerialNumber";

        public const string Manual = "Manual";
        public const string DatabaseSchemaValidation = "DatabaseSchemaValidation";

        public const string DatabaseTests = "DatabaseTests";
        public const string DatabaseTestResults = "DatabaseTestResults";

        public const string DatabaseSchema = "DatabaseSchema";
    }
}

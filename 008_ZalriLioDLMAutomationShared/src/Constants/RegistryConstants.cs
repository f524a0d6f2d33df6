/*
 * Holds a registry key path and a value name as shared string constants.
 */
namespace ZalriLio.DLMAutomation.Shared.Constants
{
    public static class RegistryConstants
    {
        public static readonly string DlmasRegistryKey = "SOFTWARE\\ZalriLio\\DLM Automation";

        public static readonly string EnableErrorReporting = "enableErrorReporting";
    }
}

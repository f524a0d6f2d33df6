namespace ZalriLio.DLMAutomation.Shared.Domain
{
    public enum WarningSeverity
    {
        /// <summary>
        /// Indicates a message which is purely informational and not a warning.
        /// </summary>
        Information = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        /// <summary>
        /// Numerically above High. The AbortOnWarnings message tells users to choose None to
        /// proceed regardless of warnings.
        /// </summary>
        None = 4,
    }
}

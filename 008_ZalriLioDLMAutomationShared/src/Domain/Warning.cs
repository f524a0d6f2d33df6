/*
 * Holds a severity and a details text, both fixed at construction, and formats them as one line.
 */
namespace ZalriLio.DLMAutomation.Shared.Domain
{
    public class Warning
    {
        public WarningSeverity Severity { get; private set; }
        public string Details { get; private set; }

        public Warning(WarningSeverity severity, string details)
        {
            Guard.ArgumentNotNull(details, "details");

            Severity = severity;
            Details = details;
        }

        public override string ToString()
        {
            // For example, High with "Index missing" gives "(High) Index missing".
            return string.Format("({0}) {1}", Severity, Details);
        }
    }
}

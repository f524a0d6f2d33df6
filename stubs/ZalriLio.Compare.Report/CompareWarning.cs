// Stands in for the comparison report library's CompareWarning (outside library): one warning
// of a comparison, shown in the report.
namespace ZalriLio.Compare.Report
{
    public sealed class CompareWarning
    {
        public CompareWarning(string severity, string details)
        {
            Severity = severity;
            Details = details;
        }

        public string Severity { get; }

        public string Details { get; }
    }
}

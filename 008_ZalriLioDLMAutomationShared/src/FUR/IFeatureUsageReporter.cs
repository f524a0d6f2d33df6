/*
 * Contract for reporting a named event together with any payload object.
 */
namespace ZalriLio.DLMAutomation.Shared.FUR
{
    public interface IFeatureUsageReporter
    {
        void ReportFeatureUsage(string eventType, object payload);
    }
}

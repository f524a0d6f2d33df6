// Stand-in for the usage-reporting client's IUsageSession (ZalriLio.Usage.Client), outside code
// that can't be had here: the members that the DLM Automation module and SQL Doc call.

namespace ZalriLio.Usage.Client
{
    public interface IUsageSession
    {
        void ReportProductUsage(string eventType, object payload = null);

        void ReportFeatureUsage(string eventType, object payload);
    }
}
